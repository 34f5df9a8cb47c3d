/*
 * Wraps a text box, Search and End buttons and a progress bar into a search box that raises
 * StartSearchClicked and EndSearchClicked for its host. Enter or the Search button starts a search
 * only for a non-blank term, and it shows the progress bar. EnableEndMode hides the bar and swaps
 * Search for End. Until it is called, the bar stays visible and Search stays shown. Escape, the
 * End button, or setting SearchTerm to empty resets the buttons, clears the text and raises
 * EndSearchClicked.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Dalveno.EcoConnect2.CatalogueService.VisualComponents
{
    /// <summary>
    ///     Interaction logic for SearchControl.xaml
    /// </summary>
    public partial class SearchControl : INotifyPropertyChanged
    {
        #region Instance variables

        private string _watermarkText = "Enter a location or other term to search for..";

        #endregion

        public SearchControl()
        {
            InitializeComponent();
            // Makes bindings in the XAML resolve against this control's own properties.
            DataContext = this;
            TermTextbox.Text = "";
            TermTextbox.KeyUp += TermTextKeyUp;
        }

        private void TermTextKeyUp(object sender, KeyEventArgs e)
        {
            // Escape ends even when no search is running, so it always clears the text and raises
            // EndSearchClicked.
            if (e.Key == Key.Enter) OnStart(sender, e);
            if (e.Key == Key.Escape) OnCancel(sender, e);
        }

        private void OnStart(object sender, RoutedEventArgs e)
        {
            // Blank or whitespace-only terms are ignored: no progress bar and no event.
            if (string.IsNullOrWhiteSpace(TermTextbox.Text)) return;

            // The Search button stays visible here; only EnableEndMode swaps it for End.
            ProgBar.Visibility = Visibility.Visible;
            InvokeStartSearchClicked();
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            OnCancel();
        }

        #region Public methods

        private void OnCancel()
        {
            SearchBtn.Visibility = Visibility.Visible;
            EndBtn.Visibility = Visibility.Hidden;
            // Clears the box directly rather than through SearchTerm, so this does not call itself
            // again through the setter.
            TermTextbox.Text = "";
            InvokeEndSearchClicked();
        }

        public void EnableEndMode()
        {
            ProgBar.Visibility = Visibility.Hidden;
            SearchBtn.Visibility = Visibility.Hidden;
            EndBtn.Visibility = Visibility.Visible;
        }

        #endregion

        #region Bindable properties / events

        public string WatermarkText
        {
            get => _watermarkText;
            set
            {
                _watermarkText = value;
                OnPropertyChanged("WatermarkText");
            }
        }

        public string SearchTerm
        {
            get => TermTextbox.Text;
            set
            {
                TermTextbox.Text = value;
                // A null or empty term counts as ending the search and fires EndSearchClicked. A
                // non-empty value only replaces the text and does not start a search.
                if (!string.IsNullOrEmpty(value)) return;
                //they have cleared the textbox
                OnCancel();
            }
        }

        public event EventHandler StartSearchClicked;

        public void InvokeStartSearchClicked()
        {
            // The event carries no data; listeners read the term from SearchTerm.
            StartSearchClicked?.Invoke(this, new EventArgs());
        }

        public event EventHandler EndSearchClicked;

        public void InvokeEndSearchClicked()
        {
            EndSearchClicked?.Invoke(this, new EventArgs());
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
