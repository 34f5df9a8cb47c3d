/*
 * Serves as its own binding source for a message and the text the user types into InputString.
 */
using System.Windows.Controls;

namespace Dalveno.EcoConnectDesktop.UtilViews
{
    /// <summary>
    /// Interaction logic for SimpleStringPrompt.xaml
    /// </summary>
    public partial class SimpleStringPrompt : UserControl
  {

    public SimpleStringPrompt()
    {
      InitializeComponent();
      DataContext = this;
    }

    public string Message { get; set; }

    public string InputString { get; set; }

  }
}
