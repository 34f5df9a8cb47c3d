/*
 * Code-behind for a raw XML editor. It shows the editor view model's current XML, tracks whether
 * the user has edited it, and sends edited text back through TryApplyXmlChanges. When the model
 * can create a template, the converted template text is shown as well.
 */
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Dalveno.EcoConnect3.ECModChartBuilder.EditorView
{
    public partial class XmlView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public XmlView()
        {
            InitializeComponent();
            Loaded += OnPageLoaded;
            Unloaded += OnPageUnloaded;
        }

        private void OnPageUnloaded(object sender, RoutedEventArgs e)
        {
            if (Model != null)
                Model.ModelUpdated -= HandleModelUpdated;
        }

        /// <summary>
        /// Get ViewModel
        /// </summary>
        public ViewModel.EditorViewModel Model { get; set; }

        
        private void OnPageLoaded(object sender, RoutedEventArgs e)
        {
            DataContext = Model;
            // Removing the handler before adding it keeps a single subscription even if Loaded
            // fires again without Unloaded in between.
            Model.ModelUpdated -= HandleModelUpdated;
            Model.ModelUpdated += HandleModelUpdated;
            HandleModelUpdated(sender,e);
            if (Model.CanCreateTemplate)
                TemplateText.Text = Model.ConvertChartToTemplate();
        }

        void HandleModelUpdated(object sender, EventArgs e)
        {
            // The handler is detached while the text is replaced, so a refresh from the model does
            // not mark the text as user-edited.
            XmlText.TextChanged -= XmlTextChanged;
            XmlText.Text = Model.CurrentXml;
            XmlText.TextChanged += XmlTextChanged;
        }
        /// <summary>
        /// This is set to true on user edits, and nothing here resets it.
        /// </summary>
        public bool TextChanged { get; set; }
        public string EditorText => XmlText.Text;

        private void XmlTextChanged(object sender, EventArgs e)
        {
            TextChanged = true;
        }

        public bool ApplyChanges()
        {
            var mr= Model.TryApplyXmlChanges(EditorText);
            // Only the exact string "OK" counts as success. Any other result is shown to the user
            // as the error message, and the method returns false.
            if(mr.Equals("OK"))
                return true;
            ModernDialog.ShowMessage("An error occurred: " + Environment.NewLine + mr, "Error" , MessageBoxButton.OK);
            return false;
        }
    }
}
