/*
 * Holds a user's choices for a new spread plot. There are five product summaries (low, high,
 * median, outer high and outer low), and each one raises a property change when set. Each of the
 * five commands only raises its matching event, so the host can open a data source picker and then
 * assign the chosen summary back to the property. Only the low and high summaries affect whether
 * the plot can be placed. The low summary also sets the quantity and unit list. The median and
 * outer summaries are stored but checked by nothing here.
 */
using System;
using System.Linq;
using Dalveno.EcoConnect2.ECCommonProduct.Model;

namespace Dalveno.EcoConnect3.ECModChartBuilder.ViewModel
{
    using System.Windows.Input;
    using Dalveno.EcoConnect.EcoConnectFoundation.Command;

    public class CreateSpreadPlotModel : CreatePlotModelBase
    {
        private ProductSummary _selectedLowProductSummary;
        private ProductSummary _selectedHighProductSummary;
        private ProductSummary _selectedMedianProductSummary;
        private ProductSummary _selectedOuterHighProductSummary;
        private ProductSummary _selectedOuterLowProductSummary;

        public CreateSpreadPlotModel()
        {
            SelectLowProductCommand = new Command(param => { this.OnSelectLowProduct(); });
            SelectHighProductCommand = new Command(param => { this.OnSelectHighProduct(); });
            SelectMedianProductCommand = new Command(param => { this.OnSelectMedianProduct(); });
            SelectOuterHighProductCommand = new Command(param => { this.OnSelectOuterHighProduct(); });
            SelectOuterLowProductCommand = new Command(param => { this.OnSelectOuterLowProduct(); });
        }

        #region Selected low product summary

        public ProductSummary SelectedLowProductSummary
        {
            get => _selectedLowProductSummary;
            set
            {
                _selectedLowProductSummary = value;
                OnPropertyChanged("SelectedLowProductSummary");
                // Validity is recomputed before the measure region. Setting null here makes the
                // plot invalid but leaves the previous quantity and units in place.
                UpdateDataProductSelected();
                UpdateMeasureRegion();
            }
        }

        /// <summary>
        /// Takes the quantity from the low product's range units, refills AvailableUnits with that
        /// quantity's units and selects its default unit. A null low summary returns early, so the
        /// earlier selection is kept.
        /// </summary>
        protected virtual void UpdateMeasureRegion()
        {
            if (_selectedLowProductSummary == null)
            {
                return;
            }

            SelectedQuantity = _selectedLowProductSummary.Range.Units.Quantity;
            // Clearing first keeps units from a previously chosen product from mixing with the new
            // product's units.
            AvailableUnits.Clear();
            SelectedQuantity.AvailableUnits.ToList().ForEach(AvailableUnits.Add);
            SelectedUnit = SelectedQuantity.DefaultUnit;
        }
        #endregion

        #region Selected high product summary

        public ProductSummary SelectedHighProductSummary
        {
            get => _selectedHighProductSummary;
            set
            {
                _selectedHighProductSummary = value;
                OnPropertyChanged("SelectedHighProductSummary");
                UpdateDataProductSelected();
            }
        }
        #endregion

        #region Selected median product summary

        /// <summary>
        /// Virtual so a derived model can react to the median choice. It does not recompute
        /// validity, so the median is optional for placement.
        /// </summary>
        public virtual ProductSummary SelectedMedianProductSummary
        {
            get => _selectedMedianProductSummary;
            set
            {
                _selectedMedianProductSummary = value;
                OnPropertyChanged("SelectedMedianProductSummary");
            }
        }
        #endregion

        #region Selected outer high product summary

        /// <summary>
        /// The outer bands are optional and do not trigger UpdateDataProductSelected.
        /// </summary>
        public ProductSummary SelectedOuterHighProductSummary
        {
            get => _selectedOuterHighProductSummary;
            set
            {
                _selectedOuterHighProductSummary = value;
                OnPropertyChanged("SelectedOuterHighProductSummary");
            }
        }
        #endregion

        #region Selected outer low product summary

        public ProductSummary SelectedOuterLowProductSummary
        {
            get => _selectedOuterLowProductSummary;
            set
            {
                _selectedOuterLowProductSummary = value;
                OnPropertyChanged("SelectedOuterLowProductSummary");
            }
        }
        #endregion


        public ICommand SelectLowProductCommand { get; set; }


        private void OnSelectLowProduct()
        {
            // With no subscriber, the command does nothing.
            OnSelectLowDataSource?.Invoke(this, new EventArgs());
        }

        public event EventHandler OnSelectLowDataSource;


        public ICommand SelectHighProductCommand { get; set; }

        private void OnSelectHighProduct()
        {
            OnSelectHighDataSource?.Invoke(this, new EventArgs());
        }

        public override void UpdateDataProductSelected()
        {
            // Both flags get the same value. For example, if low is set and high is null, the
            // result is false; once high is set too, both become true.
            DataProductSelected = ValidForPlacement = SelectedLowProductSummary != null && SelectedHighProductSummary != null;
        }
        public event EventHandler OnSelectHighDataSource;


        public ICommand SelectMedianProductCommand { get; set; }

        private void OnSelectMedianProduct()
        {
            OnSelectMedianDataSource?.Invoke(this, new EventArgs());
        }

        public event EventHandler OnSelectMedianDataSource;


        public ICommand SelectOuterHighProductCommand { get; set; }
        public ICommand SelectOuterLowProductCommand { get; set; }

        private void OnSelectOuterHighProduct()
        {
            OnSelectOuterHighDataSource?.Invoke(this, new EventArgs());
        }

        private void OnSelectOuterLowProduct()
        {
            OnSelectOuterLowDataSource?.Invoke(this, new EventArgs());
        }

        public event EventHandler OnSelectOuterHighDataSource;

        public event EventHandler OnSelectOuterLowDataSource;
    }
}
