/*
 * A modal picker that sets itself as its own DataContext, so the XAML binds the title, prompt,
 * combo items and two-way selection directly to these properties. Callers set Header, Prompt,
 * ItemsList and InitialSelection after construction, show the dialog, and read SelectedValue once
 * ShowDialog returns true.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace Dalveno.EcoConnectDesktop.Workspace.View
{
    /// <summary>
    /// Interaction logic for PickFromTextListPrompt.xaml
    /// </summary>
    public partial class PickFromTextListPrompt : Window, INotifyPropertyChanged
    {
        // Title for prompt window
        public string Header { get; set; }

        //  Prompt for user input
        public string Prompt { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        // Selected value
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

        // Collection of items
        private ObservableCollection<string> _itemsList = new ObservableCollection<string>();
        public ObservableCollection<string> ItemsList
        {
            get => _itemsList;
            set => _itemsList = value;
        }

        public string InitialSelection { get; set; }

        public PickFromTextListPrompt()
        {
            InitializeComponent();
            DataContext = this;
            // The initial selection is applied on Loaded because callers assign InitialSelection
            // after the constructor has run.
            Loaded += (_, _) => InitSelection();
        }
        
        private void InitSelection()
        {
            // A null InitialSelection, or one not in the list, leaves SelectedValue unchanged.
            if (ItemsList.Contains(InitialSelection))
                SelectedValue = InitialSelection;
        }
        
        // Clicked on the OK  button.
        private void OnOk(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window and makes ShowDialog return the same value.
            DialogResult = true;
        }

        // Clicked on the Cancel button.
        private void OnCancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
    
    
}
