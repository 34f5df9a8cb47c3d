/*
 * Wraps a data stream browser and turns the user's pick into a chosen product. Assigning Model
 * makes it the data context of both this control and the browser. When the browser raises its
 * selection event, the live product summary is fetched through the service registered in the MVVM
 * Light container. The summary is then stored on the model and the model's completion command is
 * run. Model must therefore be set before any selection is made.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Dalveno.EcoConnect2.ECIdentityManager.Annotations;
using Dalveno.EcoConnect3.ECCatalogueViewer.DataStreamSelector;
using Dalveno.EcoConnect3.ECModChartBuilder.ViewModel;
using GalaSoft.MvvmLight.Ioc;
using Dalveno.EcoConnect2.ECCommonServices.Catalogue;

namespace Dalveno.EcoConnect3.ECModChartBuilder.Components
{
    /// <summary>
    /// Interaction logic for DataSourceSelector.xaml
    /// </summary>
    public partial class DataSourceSelector : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Backing field for Model; it stays null until a model is assigned.
        /// </summary>
        private SelectDataSourceViewModel _model;

        #endregion

        #region Constructors

        public DataSourceSelector()
        {
            this.InitializeComponent();
            this.Browser.SelectDataStream += this.OnSelectionMade;
        }

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Public methods

        public SelectDataSourceViewModel Model
        {
            get => this._model;

            set
            {
                this._model = value;
                this.DataContext = this.Model;
                this.Browser.DataContext = this.Model;

                this.OnPropertyChanged(nameof (this.Model));
            }
        }

        /// <summary>
        /// Write-only: the value is passed straight to the browser and is not kept here.
        /// </summary>
        public bool CanCreateTemplate
        {
            set => this.Browser.CanCreateTemplate = value;
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The fetch uses the product id carried by the event. The summary is stored before the
        /// command runs, so the command sees the new selection.
        /// </summary>
        private async void OnSelectionMade(object sender, SelectDataStreamEventArgs e)
        {
            var productSummary = await SimpleIoc.Default.GetInstance<IProductCatalogueService>()
                .GetLiveProductSummary(e.ProductSummary.ProductId);
            this.Model.SelectedProductSummary = productSummary;
            this.Model.SelectionCompleteCommand.Execute(null);
        }

        #endregion
    }
}
