/*
 * Holds the settings shared by plot-creation models: headline and name, timeline flags, an
 * optional custom data range, the chosen quantity and unit with the list of units to pick from,
 * and two status flags. Each backed property setter raises a change notification through the
 * NotifyPropertyChanged base. The Cancel and Place commands only raise OnCancelSelection and
 * OnPlacePlot for the owner to handle. Subclasses must implement UpdateDataProductSelected;
 * CreatePlotModel, CreateMarkerModel and CreateBoxPlotModel each set DataProductSelected and
 * ValidForPlacement there from one test. GetProductSummary returns null unless a subclass
 * overrides it.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using CommonElements.UnitOfMeasure.Quantity;
using CommonElements.UnitOfMeasure.Unit;
using Dalveno.EcoConnect.EcoConnectFoundation.Command;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using Dalveno.EcoConnect2.ECCommonProduct.Model;

namespace Dalveno.EcoConnect3.ECModChartBuilder.ViewModel
{
    public abstract class CreatePlotModelBase : NotifyPropertyChanged
    {
        #region Public Events

        public event EventHandler OnCancelSelection;
        public event EventHandler OnPlacePlot;
        #endregion


        #region Private Fields

        private string _plotHeadline;
        private string _plotName;
        private bool _useCustomDataRange;
        /// <summary>
        /// Nullable, so null means no start or end date has been given.
        /// </summary>
        private DateTime? _initialDataEnd;
        private DateTime? _initialDataStart;
        private bool _dataProductSelected;
        /// <summary>
        /// Created in the constructor so derived models can Clear and refill it without a null
        /// check. Replacing it through the setter swaps the bound collection and notifies
        /// AvailableUnits.
        /// </summary>
        private ObservableCollection<IUnit> _availableUnits;
        private IQuantity _selectedQuantity;
        private IUnit _selectedUnit;
        private bool _validForPlacement;
        private bool _useAsTimelineStart;
        private bool _useAsTimelineEnd;
        #endregion


        #region Constructors

        /// <summary>
        /// This constructor runs before any derived constructor, so the commands and the unit
        /// collection exist before derived code or setters use them.
        /// </summary>
        public CreatePlotModelBase()
        {
            CancelSelectionCommand = new Command(parm => OnCancelSelectionCommand());
            PlacePlotCommand = new Command(parm => OnPlacePlotCommand());

            _availableUnits = new ObservableCollection<IUnit>();
        }
        #endregion



        #region Commands

        public ICommand CancelSelectionCommand { get; set; }
        public ICommand PlacePlotCommand { get; set; }
        #endregion


        #region Public Properties
        public string PlotHeadline
        {
            get
            {
                return _plotHeadline;
            }
            set
            {
                _plotHeadline = value;
                OnPropertyChanged("PlotHeadline");
            }
        }

        public string PlotName
        {
            get { return _plotName; }
            set
            {
                _plotName = value;
                OnPropertyChanged("PlotName");
            }
        }

        public bool UseAsTimelineStart
        {
            get
            {
                return _useAsTimelineStart;
            }

            set
            {
                _useAsTimelineStart = value;
                OnPropertyChanged("UseAsTimelineStart");
            }
        }

        public bool UseAsTimelineEnd
        {
            get
            {
                return _useAsTimelineEnd;
            }

            set
            {
                _useAsTimelineEnd = value;
                OnPropertyChanged("UseAsTimelineEnd");
            }
        }

        public DateTime? InitialDataStart
        {
            get
            {
                return _initialDataStart;
            }
            set
            {
                _initialDataStart = value;
                OnPropertyChanged("InitialDataStart");
            }
        }

        public DateTime? InitialDataEnd
        {
            get
            {
                return _initialDataEnd;
            }
            set
            {
                _initialDataEnd = value;
                OnPropertyChanged("InitialDataEnd");
            }
        }

        public bool UseCustomDataRange
        {
            get
            {
                return _useCustomDataRange;
            }
            set
            {
                _useCustomDataRange = value;
                OnPropertyChanged("UseCustomDataRange");
            }
        }

        /// <summary>
        /// This setter does no checking. Derived UpdateDataProductSelected implementations set it
        /// together with ValidForPlacement.
        /// </summary>
        public bool DataProductSelected
        {
            get
            {
                return _dataProductSelected;
            }
            set
            {
                _dataProductSelected = value;
                OnPropertyChanged("DataProductSelected");
            }
        }

        public ObservableCollection<IUnit> AvailableUnits
        {
            get { return _availableUnits; }
            set
            {
                _availableUnits = value;
                OnPropertyChanged("AvailableUnits");
            }
        }

        /// <summary>
        /// Setting the quantity does not touch AvailableUnits or SelectedUnit. The derived models
        /// assign all three together when a product is chosen.
        /// </summary>
        public IQuantity SelectedQuantity
        {
            get
            {
                return _selectedQuantity;
            }
            set
            {
                _selectedQuantity = value;
                OnPropertyChanged("SelectedQuantity");
            }
        }

        public IUnit SelectedUnit
        {
            get
            {
                return _selectedUnit;
            }
            set
            {
                _selectedUnit = value;
                OnPropertyChanged("SelectedUnit");
            }
        }

        /// <summary>
        /// Not computed here; it is only as current as the last UpdateDataProductSelected call.
        /// </summary>
        public bool ValidForPlacement
        {
            get { return _validForPlacement; }
            set
            {
                _validForPlacement = value;
                OnPropertyChanged("ValidForPlacement");
            }
        }
        #endregion


        #region Virtual Functions
        /// <summary>
        /// Returns null here and the selected product in CreatePlotModel, so callers must handle
        /// null from models that do not override it.
        /// </summary>
        public virtual ProductSummary GetProductSummary()
        {
            return null;
        }
        #endregion


        #region Public Overriddables

        /// <summary>
        /// Derived setters call this after storing a new selection, so that the validity flags
        /// reflect it.
        /// </summary>
        public abstract void UpdateDataProductSelected();

        #endregion


        #region Private Utility routines

        private void OnCancelSelectionCommand()
        {
            if (OnCancelSelection != null)
                OnCancelSelection(this, new EventArgs());
        }

        /// <summary>
        /// Raises OnPlacePlot with this model as sender. Nothing happens when no handler is
        /// attached.
        /// </summary>
        private void OnPlacePlotCommand()
        {
            if (OnPlacePlot != null)
                OnPlacePlot(this, new EventArgs());
        }
        #endregion
    }
}
