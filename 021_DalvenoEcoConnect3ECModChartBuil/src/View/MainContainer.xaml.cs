/*
 * Code-behind for the chart builder shell, which keeps exactly one child view in ContentContainer
 * and swaps it on AppViewModel events. The constructor wires the ShowEditor, CloseEditor,
 * RequestMyEcChart and RequestPublicChart handlers, sets the DataContext and shows the persistence
 * home. Every view switch clears ContentContainer first, then adds the persistence home, the chart
 * editor, a fatal-error view or a chart selector. A selector flow stores a request model in a
 * field and subscribes to its Completed event. On completion it reads the result, unsubscribes,
 * drops the model and then either starts editing through AppViewModel or returns home.
 */
using System.Windows.Controls;
using Dalveno.EcoConnect3.ECModChartBuilder.ViewModel;
using Dalveno.EcoConnect3.ECModChartBuilder.PersistenceUI;
using Dalveno.EcoConnect3.ECModChartBuilder.EditorView;
using Dalveno.EcoConnect3.MyEcSys3.View;
using Dalveno.EcoConnect3.MyEcSys3.ViewModel;
using Dalveno.EcoConnect.EcoConnectFoundation.Models;

namespace Dalveno.EcoConnect3.ECModChartBuilder.View
{
    /// <summary>
    /// Interaction logic for MainContainer.xaml
    /// </summary>
    public partial class MainContainer : UserControl
    {
        /// <summary>
        /// Each field holds a model only while its selector is on screen, and it is set back to
        /// null once Completed has been handled.
        /// </summary>
        private RequestMyEcChartViewModel myEcRequestModel;
        private RequestPublicChartViewModel publicChartRequestModel;

        public MainContainer(bool canCreateTemplate)
        {
            InitializeComponent();
            this.AppViewModel = new AppViewModel(canCreateTemplate);
            this.AppViewModel.ShowEditor += HandleShowEditorEvent;
            this.AppViewModel.CloseEditor += HandleCloseEditorEvent;
            this.AppViewModel.RequestMyEcChart += HandleRequestMyEcChart;
            this.AppViewModel.RequestPublicChart += HandleRequestPublicChart;

            this.DataContext = this.AppViewModel;
            
            ShowPersistenceHomeUI();
            
        }

        public AppViewModel AppViewModel { get; set; }

        #region edit

        void HandleShowEditorEvent(object sender, System.EventArgs e)
        {
            ShowEditorUI();
        }

        void HandleCloseEditorEvent(object sender, System.EventArgs e)
        {
            ShowPersistenceHomeUI();
        }

        void HandleRequestPublicChart(object sender, System.EventArgs e)
        {
            StartRequestPublicChart();
        }

        void HandleRequestMyEcChart(object sender, System.EventArgs e)
        {
            StartRequestMyEcChart();
        }

        void ShowPersistenceHomeUI()
        {
            this.ContentContainer.Children.Clear();
            var uc = new PersistenceHome {Model = this.AppViewModel};
            // IsEditingChart is set true only by the editor branch of ShowEditorUI, and false by
            // the home and selector views.
            AppViewModel.IsEditingChart = false;
            this.ContentContainer.Children.Add(uc);
        }

        void ShowEditorUI()
        {
            this.ContentContainer.Children.Clear();

            // When the editor model reports a fatal error, the editor is not shown. Instead a
            // FatalErrorView appears whose CloseView leads back home, and IsEditingChart keeps its
            // previous value.
            if (this.AppViewModel.EditorViewModel.HasFatalError)
            {
                var errorControl = new FatalErrorView();
                errorControl.CloseView += OnCloseErrorView;
                this.ContentContainer.Children.Add(errorControl);
                return;
            }

            var uc = new EditorHome {Model = this.AppViewModel.EditorViewModel};
            AppViewModel.IsEditingChart = true;
            this.ContentContainer.Children.Add(uc);
        }

        void OnCloseErrorView(object sender, System.EventArgs e)
        {
            this.ShowPersistenceHomeUI();
        }

        /// <summary>
        /// These routed handlers only forward to AppViewModel. This class changes the displayed
        /// view only in response to AppViewModel's events.
        /// </summary>
        void OnCloseEditor(object sender, System.Windows.RoutedEventArgs e)
        {
            this.AppViewModel.RequestCloseEditor();
        }

        #endregion

        void OnSave(object sender, System.Windows.RoutedEventArgs e)
        {
            this.AppViewModel.RequestSave();
        }

        void OnSaveAsTemplate(object sender, System.Windows.RoutedEventArgs e)
        {
            this.AppViewModel.RequestSaveAsTemplate();
        }

        #region My Chart


        void StartRequestMyEcChart()
        {
            this.ContentContainer.Children.Clear();
            // Every request creates a fresh model, so a selector never sees results from an
            // earlier request.
            this.myEcRequestModel = new RequestMyEcChartViewModel();
            myEcRequestModel.Completed += MyEcRequestCompleted;
            var selector = new MyEcSelector();
            selector.Model = myEcRequestModel;
            AppViewModel.IsEditingChart = false;
            this.ContentContainer.Children.Add(selector);
        }

        void MyEcRequestCompleted(object sender, System.EventArgs e)
        {
            // ProductInfo and HasSelection are read before the field is cleared. Unsubscribing
            // prevents the dropped model from invoking this handler again.
            MyEcProduct product = this.myEcRequestModel.ProductInfo;
            bool hadSelection = myEcRequestModel.HasSelection;
            this.ContentContainer.Children.Clear();
            this.myEcRequestModel.Completed -= MyEcRequestCompleted;
            this.myEcRequestModel = null;
            if (hadSelection)
            {
                // A nonzero SourceProductId marks a link to a system chart. For example, with
                // SourceProductId 42 the user confirms, and OK starts a copy-edit of chart 42
                // while Cancel goes home. A null or 0 value edits the user's own product directly.
                if (product.SourceProductId.GetValueOrDefault() != 0)
                {
                    var caption = "Open system chart link.";
                    var msg2 = "This is a reference to a system chart.  A copy will be made for you to edit.  Click OK to continue.";
                    var result = FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage(msg2, caption, System.Windows.MessageBoxButton.OKCancel);
                    if (result == System.Windows.MessageBoxResult.Cancel)
                    {
                        ShowPersistenceHomeUI();
                        return;
                    }
                    // ContentContainer was cleared above and nothing is added here, so it stays
                    // empty until AppViewModel raises ShowEditor.
                    AppViewModel.BeginCopyEditSysChart(product.SourceProductId.GetValueOrDefault());
                    return;
                }
                AppViewModel.BeginEditMyEcChart(product);
                return;
            }
            ShowPersistenceHomeUI();
        }
        #endregion

        #region System Chart
        void StartRequestPublicChart()
        {
            this.ContentContainer.Children.Clear();
            this.publicChartRequestModel = new RequestPublicChartViewModel();
            this.publicChartRequestModel.Completed += PublicChartRequestCompleted;
            var selector = new PublicProductSelector();
            selector.Model = publicChartRequestModel;
            AppViewModel.IsEditingChart = false;
            this.ContentContainer.Children.Add(selector);
        }

        void PublicChartRequestCompleted(object sender, System.EventArgs e)
        {
            // Same pattern as the My Chart flow. The id and HasSelection are captured before the
            // model is released, and a selected public chart is always opened as a copy.
            long sysId = this.publicChartRequestModel.SelectedProductId;
            bool hadSelection = publicChartRequestModel.HasSelection;
            this.ContentContainer.Children.Clear();
            this.publicChartRequestModel.Completed -= PublicChartRequestCompleted;
            this.publicChartRequestModel = null;
            if (hadSelection)
            {
                AppViewModel.BeginCopyEditSysChart(sysId);
                return;
            }
            this.ShowPersistenceHomeUI();
        }

        private void OnUndo(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // The null-conditional call does nothing when there is no editor model. An
                // InvalidOperationException from Undo is swallowed, so the click simply has no
                // effect.
                this.AppViewModel.EditorViewModel?.Undo();
            }
            catch (System.InvalidOperationException)
            {
                // nothing left to undo
            }
        }

        #endregion
    }
}
