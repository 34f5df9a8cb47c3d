/*
 * Toggles a confirm button supplied by the host, so it is enabled only while the text box holds a
 * non-blank name, re-checking on every text edit.
 */
using System.Windows.Controls;

namespace Dalveno.EcoConnectDesktop.WorkspaceUI
{
    public partial class PopupSaveWsUC : UserControl
    {
        private Button _okBtn;

        public PopupSaveWsUC()
        {
            this.InitializeComponent();
        }

        public string NameValue
        {
            get { return this.NameBox.Text; }
        }

        public Button OkBtn
        {
            get { return _okBtn; }
            set { _okBtn = value; }
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateOkBtn();
        }

        private void UpdateOkBtn()
        {
            // With no button assigned, edits change nothing; assigning one leaves its state as it
            // is until the next edit.
            if (this.OkBtn != null)
            {
                // Three spaces disable the button, while " a" enables it.
                if (!string.IsNullOrWhiteSpace(this.NameValue))
                {
                    this.OkBtn.IsEnabled = true;
                }
                else
                {
                    this.OkBtn.IsEnabled = false;
                }
            }
        }
    }
}
