/*
 * Serves as its own binding source for a prompt, a list of strings and the chosen value; when it
 * loads, it preselects InitialSelection, but only if the list contains it.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;

namespace Dalveno.EcoConnectDesktop.UtilViews
{
    /// <summary>
    /// Interaction logic for SimpleSelectStringFromList.xaml
    /// </summary>
    public partial class SimpleSelectStringFromList : UserControl, INotifyPropertyChanged
  {

    public SimpleSelectStringFromList()
    {
      InitializeComponent();
      DataContext = this;
      Loaded += (sender, args) =>
      {
        InitSelection();
      };
    }

    public string Prompt { get; set; }

    public event PropertyChangedEventHandler PropertyChanged;

    private string _selectedValue;
    public string SelectedValue
    {
      get => _selectedValue;
      set
      {
        _selectedValue = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedValue)));
      }
    }

    private ObservableCollection<string> _itemsList = new ObservableCollection<string>();
    public ObservableCollection<string> ItemsList
    {
      get => _itemsList;
      set
      {
        _itemsList= value;
      }
    }

    /// <summary>
    /// With the default null, the selection stays unchanged unless ItemsList holds a null entry.
    /// </summary>
    public string InitialSelection { get; set; } = null;

    /// <summary>
    /// Runs on Loaded, so ItemsList and InitialSelection must be set before the control is shown.
    /// </summary>
    private void InitSelection()
    {
      if (ItemsList.Contains(InitialSelection))
      {
        SelectedValue = InitialSelection;
      }
    }

  }
}
