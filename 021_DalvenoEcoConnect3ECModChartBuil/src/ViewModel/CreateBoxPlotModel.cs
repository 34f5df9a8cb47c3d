/*
 * Extends the spread-plot creation model with what a box plot adds: a median product, an optional
 * opacity product with a min/max range, optional low and high whisker products, and editable
 * series labels. Each setter here that changes the median, opacity or whisker product, or toggles
 * opacity or whiskers, calls UpdateDataProductSelected. That method reruns TestValidForPlacement
 * and writes the result into both DataProductSelected and ValidForPlacement. Setting the median
 * also refreshes SelectedQuantity, AvailableUnits and SelectedUnit through UpdateMeasureRegion.
 * The three select commands only raise events, and a chosen product reaches this model only when
 * something assigns it to the matching property.
 */
using System;
using System.Linq;
using System.Windows.Input;
using CommonElements.UnitOfMeasure.Unit;
using Dalveno.EcoConnect.EcoConnectFoundation.Command;
using Dalveno.EcoConnect2.ECCommonProduct.Model;

namespace Dalveno.EcoConnect3.ECModChartBuilder.ViewModel
{
    public class CreateBoxPlotModel : CreateSpreadPlotModel
    {
        #region Private Fields

        /// <summary>
        /// Backs SelectedMedianProductSummary; UpdateMeasureRegion reads this field directly rather
        /// than going through the property.
        /// </summary>
        private ProductSummary _selectedMeanProductSummary;
        private bool _useOpacity;
        private ProductSummary _selectedOpacityProductSummary;
        /// <summary>
        /// The opacity range defaults to 0 to 100. Neither bound calls UpdateDataProductSelected,
        /// so changing them never alters ValidForPlacement.
        /// </summary>
        private double _opacityMinValue;
        private double _opacityMaxValue = 100.0;
        private bool _useWhiskers;
        private ProductSummary _selectedWhiskerHighProductSummary;
        private ProductSummary _selectedWhiskerLowProductSummary;
        /// <summary>
        /// Default series labels. The label setters only notify the view and have no effect on
        /// validity.
        /// </summary>
        private string _highLabel = "75pct";
        private string _lowLabel = "25pct";
        private string _highWhiskerLabel = "95pct";
        private string _lowWhiskerLabel = "5pct";
        private string _opacityLabel = "prob";
        #endregion


        #region Public Events

        /// <summary>
        /// Raised by the matching select commands. Nothing happens when no handler is attached.
        /// </summary>
        public event EventHandler OnSelectOpacityProduct;
        public event EventHandler OnSelectWhiskerHighProduct;
        public event EventHandler OnSelectWhiskerLowProduct;
        #endregion

        #region Constructors

        /// <summary>
        /// Each command ignores its parameter and forwards to the private method that raises the
        /// matching event.
        /// </summary>
        public CreateBoxPlotModel()
        {
            SelectOpacityProductCommand =
                new Command(param => OnSelectOpacityProductCommand());

            SelectWhiskerLowProductCommand =
                new Command(param => OnSelectWhiskerLowProductCommand());

            SelectWhiskerHighProductCommand =
                new Command(param => OnSelectWhiskerHighProductCommand());
        }
        #endregion


        #region Public Properties

        public override ProductSummary SelectedMedianProductSummary
        {
            get
            {
                return _selectedMeanProductSummary;
            }
            // The field is stored before UpdateDataProductSelected runs so that
            // TestValidForPlacement sees the new median. UpdateMeasureRegion then rebuilds the
            // unit list from that median.
            set
            {
                _selectedMeanProductSummary = value;
                OnPropertyChanged("SelectedMedianProductSummary");

                UpdateDataProductSelected();

                UpdateMeasureRegion();
            }
        }

        /// <summary>
        /// Acts only on a non-null median, so setting the median to null leaves the previous
        /// quantity, unit list and selected unit in place. Otherwise it takes the quantity from the
        /// median's range units, refills AvailableUnits from that quantity and selects its default
        /// unit.
        /// </summary>
        protected override void UpdateMeasureRegion()
        {
            if (_selectedMeanProductSummary != null)
            {
                SelectedQuantity = _selectedMeanProductSummary.Range.Units.Quantity;
                AvailableUnits.Clear();
                // The list is cleared and refilled in place rather than replaced, so anything
                // bound to AvailableUnits keeps the same collection and sees the item changes.
                SelectedQuantity.AvailableUnits.ToList().ForEach(u => AvailableUnits.Add(u));

                SelectedUnit = SelectedQuantity.DefaultUnit;
            }
        }

        /// <summary>
        /// Turning opacity on without an opacity product makes the plot invalid for placement.
        /// Turning it off makes validity ignore the opacity product, even when one is set.
        /// </summary>
        public bool UseOpacity
        {
            get
            {
                return _useOpacity;
            }
            set
            {
                _useOpacity = value;
                OnPropertyChanged("UseOpacity");

                UpdateDataProductSelected();
            }
        }

        public ProductSummary SelectedOpacityProductSummary
        {
            get
            {
                return _selectedOpacityProductSummary;
            }
            set
            {
                _selectedOpacityProductSummary = value;
                OnPropertyChanged("SelectedOpacityProductSummary");

                UpdateDataProductSelected();
            }
        }

        public double OpacityMinValue
        {
            get { return _opacityMinValue; }
            set
            {
                _opacityMinValue = value;
                OnPropertyChanged("OpacityMinValue");
            }
        }
        public double OpacityMaxValue
        {
            get { return _opacityMaxValue; }
            set
            {
                _opacityMaxValue = value;
                OnPropertyChanged("OpacityMaxValue");
            }
        }

        /// <summary>
        /// When on, both whisker products are required for placement. When off, neither is checked.
        /// </summary>
        public bool UseWhiskers
        {
            get
            {
                return _useWhiskers;
            }
            set
            {
                _useWhiskers = value;
                OnPropertyChanged("UseWhiskers");

                UpdateDataProductSelected();
            }
        }

        public ProductSummary SelectedWhiskerHighProductSummary
        {
            get
            {
                return _selectedWhiskerHighProductSummary;
            }
            set
            {
                _selectedWhiskerHighProductSummary = value;
                OnPropertyChanged("SelectedWhiskerHighProductSummary");

                UpdateDataProductSelected();
            }
        }

        public ProductSummary SelectedWhiskerLowProductSummary
        {
            get
            {
                return _selectedWhiskerLowProductSummary;
            }
            set
            {
                _selectedWhiskerLowProductSummary = value;
                OnPropertyChanged("SelectedWhiskerLowProductSummary");

                UpdateDataProductSelected();
            }
        }

        public string HighLabel
        {
            get { return _highLabel; }
            set
            {
                _highLabel = value;
                OnPropertyChanged("HighLabel");
            }
        }

        public string LowLabel
        {
            get { return _lowLabel; }
            set
            {
                _lowLabel = value;
                OnPropertyChanged("LowLabel");
            }
        }

        public string HighWhiskerLabel
        {
            get { return _highWhiskerLabel; }
            set
            {
                _highWhiskerLabel = value;
                OnPropertyChanged("HighWhiskerLabel");
            }
        }

        public string LowWhiskerLabel
        {
            get { return _lowWhiskerLabel; }
            set
            {
                _lowWhiskerLabel = value;
                OnPropertyChanged("LowWhiskerLabel");
            }
        }

        public string OpacityLabel
        {
            get { return _opacityLabel; }
            set
            {
                _opacityLabel = value;
                OnPropertyChanged("OpacityLabel");
            }
        }
        #endregion

        #region Public Overrides
        /// <summary>
        /// One test result is assigned to both flags, so DataProductSelected and ValidForPlacement
        /// match after each call.
        /// </summary>
        public override void UpdateDataProductSelected()
        {
            DataProductSelected = ValidForPlacement = TestValidForPlacement();
        }

        #endregion

        #region Private Utility routines
        /// <summary>
        /// Returns true only when the median, high and low products are all set, plus the opacity
        /// product if UseOpacity is on and both whisker products if UseWhiskers is on. Example:
        /// median, high and low are set, UseWhiskers is true and only the low whisker is chosen;
        /// the high-whisker check fails and the result is false.
        /// </summary>
        private bool TestValidForPlacement()
        {
            if (SelectedMedianProductSummary == null)
            {
                return false;
            }

            if (SelectedHighProductSummary == null)
            {
                return false;
            }

            if (SelectedLowProductSummary == null)
            {
                return false;
            }

            if (UseOpacity && SelectedOpacityProductSummary == null)
            {
                return false;
            }

            if (UseWhiskers && SelectedWhiskerLowProductSummary == null)
            {
                return false;
            }

            if (UseWhiskers && SelectedWhiskerHighProductSummary == null)
            {
                return false;
            }

            return true;
        }
        #endregion


        #region Commands

        /// <summary>
        /// Executing this raises OnSelectOpacityProduct with this model as sender and empty event
        /// arguments.
        /// </summary>
        public ICommand SelectOpacityProductCommand { get; set; }
        private void OnSelectOpacityProductCommand()
        {
            if (OnSelectOpacityProduct != null)
                OnSelectOpacityProduct(this, new EventArgs());
        }

        public ICommand SelectWhiskerHighProductCommand { get; set; }
        private void OnSelectWhiskerHighProductCommand()
        {
            if (OnSelectWhiskerHighProduct != null)
                OnSelectWhiskerHighProduct(this, new EventArgs());
        }

        public ICommand SelectWhiskerLowProductCommand { get; set; }
        private void OnSelectWhiskerLowProductCommand()
        {
            if (OnSelectWhiskerLowProduct != null)
                OnSelectWhiskerLowProduct(this, new EventArgs());
        }
        #endregion
    }
}
