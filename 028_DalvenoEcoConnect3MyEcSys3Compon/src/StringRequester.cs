/*
 * Asks the user for one line of text in a modal ModernDialog titled with Prompt and prefilled from
 * Value. RequestString returns true and stores the edited text in Value only when the dialog
 * closes with OK; otherwise it returns false and leaves Value as it was.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using FirstFloor.ModernUI.Presentation;

namespace Dalveno.EcoConnect3.MyEcSys3.Components
{
    public class StringRequester 
    {
        public string Prompt { get; set; }
        public string Value { get; set; }
        private TextBox textBox;

        public StringRequester()
        {
            textBox = new TextBox();
        }
        public bool RequestString()
        {
            // A new box is built on every call, because a WPF element can belong to only one
            // dialog's content at a time.
            textBox = new TextBox();
            textBox.Text = Value;
            textBox.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch; 
            textBox.Height = 28;
            textBox.Margin = new System.Windows.Thickness(5,6,5,6);
            textBox.TabIndex = 0;

            FirstFloor.ModernUI.Windows.Controls.ModernDialog dialog = new FirstFloor.ModernUI.Windows.Controls.ModernDialog();
            dialog.Title = Prompt;
            dialog.Content = textBox;
            dialog.Buttons = new[] {dialog.OkButton, dialog.CancelButton};
            // Focusing the box on load lets the user type straight away.
            dialog.Loaded += DlgLoaded;
            dialog.ShowDialog();
            // A null or false result, from Cancel or from closing the window, both yield false.
            if (dialog.DialogResult.HasValue)
            {
                if (dialog.DialogResult.Value)
                {
                    Value = textBox.Text;
                    return true;
                }
            }
            return false;
        }

        void DlgLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            textBox.Focus();
        }
    }
}
