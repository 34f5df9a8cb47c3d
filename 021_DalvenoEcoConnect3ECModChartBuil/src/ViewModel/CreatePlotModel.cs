/*
 * Adds a single main data product to the plot-creation base. SelectProductCommand raises
 * OnSelectMainDataSource so a listener can choose a product. Assigning SelectedProductSummary
 * stores it and recomputes validity, and for a non-null product it also rebuilds the unit list
 * from the product's quantity and selects that quantity's default unit. GetProductSummary returns
 * the same product.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Dalveno.EcoConnect.EcoConnectFoundation.Command;
using Dalveno.EcoConnect2.ECCommonProduct.Model;

namespace Dalveno.EcoConnect3.ECModChartBuilder.ViewModel
{
    public class CreatePlotModel : CreatePlotModelBase
    {
        #region Private Fields

        private ProductSummary _selectedMagnitudeProductSummary;
        #endregion


        #region Public Events

        public event EventHandler OnSelectMainDataSource;
        #endregion


        #region Constructors

        public CreatePlotModel()
        {
            SelectProductCommand = new Command(param => OnSelectProduct());
        }
        #endregion



        #region Commands

        public ICommand SelectProductCommand { get; set; }
        #endregion



        #region Public Properties

        public ProductSummary SelectedProductSummary
        {
            get
            {
                return _selectedMagnitudeProductSummary;
            }
            set
            {
                // Stored first so that UpdateDataProductSelected, which derived models override,
                // reads the new value. Clearing the product to null leaves the previous quantity
                // and units unchanged.
                _selectedMagnitudeProductSummary = value;
                OnPropertyChanged("SelectedProductSummary");

                UpdateDataProductSelected();

                if (_selectedMagnitudeProductSummary != null)
                {
                    SelectedQuantity = SelectedProductSummary.Range.Units.Quantity;
                    AvailableUnits.Clear();
                    SelectedQuantity.AvailableUnits.ToList().ForEach(u => AvailableUnits.Add(u));

                    SelectedUnit = SelectedQuantity.DefaultUnit;
                }
            }
        }

        public override ProductSummary GetProductSummary()
        {
            return SelectedProductSummary;
        }
        #endregion


        #region Public Overrides

        /// <summary>
        /// Requires a product. CreateMarkerModel overrides this to also accept constant mode.
        /// </summary>
        public override void UpdateDataProductSelected()
        {
            DataProductSelected = ValidForPlacement = (SelectedProductSummary != null);
        }
        #endregion
        #region Private Routines

        /// <summary>
        /// Raises OnSelectMainDataSource with this model as sender. Does nothing when no handler is
        /// attached.
        /// </summary>
        protected void OnSelectProduct()
        {
            if (OnSelectMainDataSource != null)
                OnSelectMainDataSource(this, new EventArgs());
        }
        #endregion
    }
}
