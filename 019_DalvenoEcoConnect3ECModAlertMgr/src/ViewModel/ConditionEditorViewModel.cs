/*
 * Backs the screen that builds or edits one alert condition. SetCondition loads a stored
 * condition, or marks it as new. A product picked through AlertManagerViewModel's selector goes
 * into SelectedDataProduct, whose setter clears the threshold and rebuilds the unit list with the
 * user's preferred default unit. Three flags make the name, product and threshold groups act like
 * an accordion, and CollapseAllGroups runs before any group opens. SaveCondition turns the fields
 * back into an AlertCondition, converting hours to seconds and the chosen unit to a measure id,
 * and passes it to AlertManagerViewModel.UpdateCondition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Collections.ObjectModel;

using Microsoft.Practices.ServiceLocation;

using Dalveno.EcoConnect.EcoConnectFoundation.Command;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;

using Dalveno.EcoConnect2.ECCommonServices.Catalogue;
using Dalveno.EcoConnect2.ECCommonServices.MyEc;
using Dalveno.EcoConnect2.ECCommonServices.Logging;

using Dalveno.EcoConnect2.ECCommonProduct.Model;

using CommonElements.UnitOfMeasure.Quantity;
using CommonElements.UnitOfMeasure.Unit;
using CommonElements.UnitOfMeasure;

using Dalveno.EcoConnect3.EcoConnectAlertSvc.Models;

namespace Dalveno.EcoConnect3.ECModAlertMgr.ViewModel
{
    /// <summary>
    /// Edits are kept in this class's own fields rather than on an AlertCondition, and
    /// SaveCondition builds a fresh AlertCondition from them.
    /// </summary>
    public class ConditionEditorViewModel : NotifyPropertyChanged
    {
        private AlertCondition _targetCondition;

        public ConditionEditorViewModel()
        {
            // Each command ignores its parameter and forwards to one method; CloseEditCommand
            // returns to the condition home view without saving anything.
            NameModifyCommand = new Dalveno.EcoConnect.EcoConnectFoundation.Command.Command((param) => { DoNameEdit(); });
            NameNextCommand = new Dalveno.EcoConnect.EcoConnectFoundation.Command.Command((param) => { DoNameNext(); });
            NameDoneCommand = new Dalveno.EcoConnect.EcoConnectFoundation.Command.Command((param) => { CloseNameEdit(); });
            ProductEditCommand = new Dalveno.EcoConnect.EcoConnectFoundation.Command.Command((param) => { DoSelectProduct(); });
            ThresholdEditCommand = new Dalveno.EcoConnect.EcoConnectFoundation.Command.Command((param) => { DoEditThreshold(); });
            CloseEditCommand = new Dalveno.EcoConnect.EcoConnectFoundation.Command.Command((param) => { AlertManagerViewModel.Instance.SetConditionHomeView(); });
            SaveConditionCommand = new Dalveno.EcoConnect.EcoConnectFoundation.Command.Command((param) => { SaveCondition(); });
        }

        public ICommand NameModifyCommand { get; set; }
        public ICommand NameNextCommand { get; set; }
        public ICommand NameDoneCommand { get; set; }
        public ICommand ProductEditCommand { get; set; }
        public ICommand ThresholdEditCommand { get; set; }
        public ICommand CloseEditCommand { get; set; }
        public ICommand SaveConditionCommand { get; set;}

        /// <summary>
        /// Set by SetCondition to true when the incoming condition has ProductId 0; Caption reads
        /// it to choose its wording.
        /// </summary>
        public bool IsNewCondition { get; set; }
        /// <summary>
        /// Turns on the M2 unit-name fallbacks in SetCondition; nothing in this class sets it, so
        /// it has to be assigned before SetCondition runs for those fallbacks to apply.
        /// </summary>
        public bool SyncedFromM2 { get; set; }


        public string Caption
        {
            get
            {
                if (IsNewCondition)
                    return "Add new condition";
                else
                    return "Edit condition";
            }
        }

        public AlertCondition TargetCondition
        {
            get { return _targetCondition;  }
            set { _targetCondition = value; OnPropertyChanged("TargetCondition"); }
        }

        /// <summary>
        /// Starts true so a freshly created editor opens on the name group.
        /// </summary>
        private bool _isEditingName = true;
        private string _name;
        private string _description;
        private ProductSummary _selectedDataProduct;
        private bool _isEditingStation;
        private bool _isEditingThreshold;
        private double? _thresholdValue;
        private string _thresholdDescription = "";
        /// <summary>
        /// "U" means trigger when the value goes over the threshold; any other value reads as
        /// under, and SetCondition writes "D" for that case.
        /// </summary>
        private string _thresholdDirection = "U";
        private ObservableCollection<UnitOption> _availableUnits = new ObservableCollection<UnitOption>();
        private UnitOption _thresholdUnit;
        /// <summary>
        /// Delay is held in hours here and converted to whole seconds on save.
        /// </summary>
        private double _thresholdDelayInHour;

        /// <summary>
        /// Closes every group; each Do* method calls it first and then opens one group, so at most
        /// one is open at a time.
        /// </summary>
        public void CollapseAllGroups()
        {
            IsEditingName = false;
            IsEditingStation = false;
            IsEditingThreshold = false;
        }

        public bool IsValidForSave { get { return CheckValidForSave(); } }
        /// <summary>
        /// Save needs a non-blank name, a product and a threshold value; unit, direction, delay and
        /// description are not checked. Because the result is computed, the Name,
        /// SelectedDataProduct and ThresholdValue setters raise IsValidForSave themselves.
        /// </summary>
        private bool CheckValidForSave()
        {
            bool rc = true;

            if( String.IsNullOrWhiteSpace(Name))
            {
                rc = false;
            }

            if( SelectedDataProduct==null )
            {
                rc = false;
            }

            if( ThresholdValue==null )
            {
                rc = false;
            }

            return rc;
        }

        public string Name 
        { 
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
                OnPropertyChanged("IsValidForSave");
            }
        }

        /// <summary>
        /// Optional text that plays no part in the save check.
        /// </summary>
        public string Description 
        { 
            get
            {
                return _description;
            }
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }
        
        public bool IsEditingName
        {
            get
            {
                return _isEditingName;
            }
            set
            {
                _isEditingName = value;
                OnPropertyChanged("IsEditingName");
            }
        }

        public void DoNameEdit()
        {
            CollapseAllGroups();
            IsEditingName = true;
        }

        /// <summary>
        /// Moving on from the name opens the product (station) group next.
        /// </summary>
        public void DoNameNext()
        {
            CollapseAllGroups();
            IsEditingStation = true;
        }

        public void CloseNameEdit()
        {
            CollapseAllGroups();
        }

        public ProductSummary SelectedDataProduct
        {
            get
            {
                return _selectedDataProduct;
            }
            set
            {
                // Only a different product triggers the reset, so assigning the same instance
                // again keeps whatever threshold the user entered.
                if( value!=_selectedDataProduct )
                {
                    _selectedDataProduct = value;
                    OnPropertyChanged("SelectedDataProduct");
                    OnPropertyChanged("IsStationDefined");
                    OnPropertyChanged("IsValidForSave");
                    OnPropertyChanged("UseAccumulation");

                    // Order matters: ClearThreshold empties AvailableUnits, so it must run before
                    // SetAvailableUnits fills the list for the new product and picks its default
                    // unit.
                    ClearThreshold();
                    SetAvailableUnits();
                }
            }
        }

        public bool IsEditingStation
        {
            get
            {
                return _isEditingStation;
            }
            set
            {
                _isEditingStation = value;
                OnPropertyChanged("IsEditingStation");
            }
        }

        /// <summary>
        /// True once any product is selected; the SelectedDataProduct setter raises it.
        /// </summary>
        public bool IsStationDefined
        {
            get
            {
                return _selectedDataProduct != null;
            }
        }

        /// <summary>
        /// Subscribes for a single callback and asks the manager to show its product selector; the
        /// handler removes itself when it fires.
        /// </summary>
        public void DoSelectProduct()
        {
            var instance = AlertManagerViewModel.Instance;

            instance.ProductSelectComplete += ProductSelectComplete;
            instance.RequestProduct();
        }

        private async void ProductSelectComplete(object sender, EventArgs e)
        {
            var instance = AlertManagerViewModel.Instance;

            // Removed first so the handler runs once per request and repeated requests do not
            // stack handlers.
            instance.ProductSelectComplete -= ProductSelectComplete;

            // A cancelled selection leaves the current product and threshold as they were.
            if (instance.SelectionMade)
            {
                var info = instance.ProductSelectorSelection;

                var svc = ServiceLocator.Current.GetInstance<IProductCatalogueService>();

                if (svc == null)
                    throw new Exception("No service.");

                // The picked product is read again as a live summary; assigning it runs the
                // setter's threshold reset and unit rebuild.
                var pc = await svc.GetLiveProductSummary(info.ProductId);

                SelectedDataProduct = pc;
                
                // We have a selection
                CollapseAllGroups();
                // Once a product is chosen, the editor moves straight to the threshold group.
                BeginEditThreshold();

                OnPropertyChanged("QuantityDescription"); 
                OnPropertyChanged("DelayDescription"); 
                OnPropertyChanged("UseAccumulation"); 
            }
        }

        public bool IsEditingThreshold
        {
            get
            {
                return _isEditingThreshold;
            }
            // Opening or closing the group rebuilds the summary text and refreshes the labels that
            // depend on the product.
            set
            {
                _isEditingThreshold = value;
                OnPropertyChanged("IsEditingThreshold");
                UpdateThresholdDescription();
                OnPropertyChanged("QuantityDescription"); 
                OnPropertyChanged("DelayDescription"); 
                OnPropertyChanged("UseAccumulation"); 
            }
        }

        public string ThresholdDescription
        {
            get
            {
                return _thresholdDescription;
            }
            set
            {
                _thresholdDescription = value;
                OnPropertyChanged("ThresholdDescription");
            }
        }

        public string DelayDescription
        {
            get
            {
                try
                {
                    // Accumulation products are phrased as a total within a window; other products
                    // as a level held for a duration.
                    if (UseAccumulation)
                        return "in any period of";
                    else
                        return "for at least";
                }
                catch
                {
                    return "";
                }
            }
        }

        public string QuantityDescription
        {
            get
            {
                try
                {
                    // Null when no product is selected.
                    return SelectedDataProduct?.Range.Units.Quantity.Name;
                }
                catch
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Builds the one-line threshold summary: direction "U", value 12.5, unit "m/s" and delay 2
        /// give "Greater than 12.5 m/s for at least 2 hours."; the text is blank while
        /// ThresholdValue is null.
        /// </summary>
        private void UpdateThresholdDescription()
        {
            if( IsThresholdDefined )
            {
                String desc = ThresholdDirection.Equals("U") ? "Greater than " : "Less than ";

                desc += ((double) ThresholdValue).ToString("G");
                desc = desc + " " + ThresholdUnit?.DisplayString + " " + DelayDescription + " ";
                desc = desc + ThresholdDelayInHour.ToString("G") + " hours.";

                ThresholdDescription = desc;
            }
            else
            {
                ThresholdDescription = "";
            }
        }

        /// <summary>
        /// Resets the threshold fields to the defaults of an empty threshold; ThresholdUnit is left
        /// for SetAvailableUnits to replace.
        /// </summary>
        private void ClearThreshold()
        {
            ThresholdDelayInHour = 0;
            ThresholdDirection = "U";
            ThresholdValue = null;
            AvailableUnits = new ObservableCollection<UnitOption>();
        }

        public void DoEditThreshold()
        {
            CollapseAllGroups();
            BeginEditThreshold();
        }

        /// <summary>
        /// Opens the threshold group without collapsing the others, so callers collapse first.
        /// </summary>
        private void BeginEditThreshold()
        {
            IsEditingThreshold = true;
            OnPropertyChanged("IsEditingThreshold");
        }

        /// <summary>
        /// Builds the unit list from every unit of the product's quantity and selects a default.
        /// Any failure, such as no catalogue service or no product, is logged and the remaining
        /// steps are skipped.
        /// </summary>
        private void SetAvailableUnits()
        {
            try
            {
                var catalogService = ServiceLocator.Current.GetInstance<IProductCatalogueService>();

                if (catalogService == null)
                    throw new Exception("No service.");

                if (SelectedDataProduct == null)
                    throw new Exception("No product defined.");

                ObservableCollection<UnitOption> unitOptions = new ObservableCollection<UnitOption>();

                foreach (IUnit u in SelectedDataProduct.Range.Units.Quantity.AvailableUnits.ToList<IUnit>())
                {
                    UnitOption option = new UnitOption() { DisplayString = u.Symbol, Unit = u };

                    // Units are deduplicated by symbol and the first one is kept: if two units
                    // both show the same symbol, only the first appears, and only that unit object
                    // can be matched later.
                    if( unitOptions.Count( p => p.DisplayString.Equals( option.DisplayString ) )==0 )                        
                        unitOptions.Add(option);
                }

                AvailableUnits = unitOptions;

                // The product's own unit is the default unless the user's preferences name another
                // unit for the same quantity.
                IUnit defaultUnit = SelectedDataProduct.Range.Units;

                defaultUnit = CheckForDefaultOverride(defaultUnit);

                // Matched with ==, so the chosen default must be the very unit object held in the
                // list; when none matches, ThresholdUnit becomes null.
                UnitOption theUnit = AvailableUnits.FirstOrDefault<UnitOption>(p => p.Unit == defaultUnit);

                ThresholdUnit = theUnit;
            }
            catch( Exception ex )
            {
                ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(ex, "Error setting available units:");
            }
        }

        /// <summary>
        /// Maps the user's preferred unit name to a concrete unit for speed, wind speed, water
        /// speed and temperature; all three speed quantities follow the single speed preference.
        /// Any other quantity, an unrecognised name or a missing preferences service returns the
        /// product's unit unchanged.
        /// </summary>
        private IUnit CheckForDefaultOverride(IUnit defaultUnit)
        {
            var prefs = ServiceLocator.Current.GetInstance<IUserPrefsService>();

            if (prefs == null)
                return defaultUnit;

            if( defaultUnit.Quantity == Quantities.Speed )
            {
                var or = prefs.GetDefaultSpeedUnitName();

                if( or.Equals( "Metre per second" ) )
                {
                    return CommonElements.UnitOfMeasure.Unit.SI.SpeedMetresPerSecond;
                }
                else if( or.Equals( "Kilometre per hour" ) )
                {
                    return CommonElements.UnitOfMeasure.Unit.NonSI.SpeedKilometresPerHour;
                }
                else if( or.Equals( "Knot" ) )
                {
                    return CommonElements.UnitOfMeasure.Unit.NonSI.SpeedKnots;
                }
            }
            else if ( defaultUnit.Quantity == Quantities.WindSpeed )
            {
                var or = prefs.GetDefaultSpeedUnitName();

                if( or.Equals( "Metre per second" ) )
                {
                    return CommonElements.UnitOfMeasure.Unit.SI.WindSpeedMetresPerSecond;
                }
                else if( or.Equals( "Kilometre per hour" ) )
                {
                    return CommonElements.UnitOfMeasure.Unit.NonSI.WindSpeedKilometresPerHour;
                }
                else if( or.Equals( "Knot" ) )
                {
                    return CommonElements.UnitOfMeasure.Unit.NonSI.WindSpeedKnots;
                }
            }
            else if ( defaultUnit.Quantity == Quantities.WaterSpeed )
            {
                var or = prefs.GetDefaultSpeedUnitName();

                if( or.Equals( "Metre per second" ) )
                {
                    return CommonElements.UnitOfMeasure.Unit.SI.WaterSpeedMetresPerSecond;
                }
                else if( or.Equals( "Kilometre per hour" ) )
                {
                    return CommonElements.UnitOfMeasure.Unit.NonSI.WaterSpeedKilometresPerHour;
                }
                else if( or.Equals( "Knot" ) )
                {
                    return CommonElements.UnitOfMeasure.Unit.NonSI.WaterSpeedKnots;
                }
            }
            else if ( defaultUnit.Quantity == Quantities.Temperature )
            {
                var or = prefs.GetDefaultTemperatureUnitName();

                if( or.Equals( "Celsius" ) )
                {
                    return CommonElements.UnitOfMeasure.Unit.SI.TemperatureCelsius;
                }
                else if( or.Equals( "Fahrenheit" ) )
                {
                    return CommonElements.UnitOfMeasure.Unit.NonSI.TemperatureFahrenheit;
                }
                else if( or.Equals( "Kelvin" ) )
                {
                    return CommonElements.UnitOfMeasure.Unit.SI.TemperatureKelvin;
                }
            }

            return defaultUnit;
        }

        public bool UseAccumulation { get { return ShouldUseAccumulation(); } }
        
        /// <summary>
        /// True only when a product is selected and its quantity is an accumulation; this sets both
        /// DelayDescription's wording and the saved Discriminator.
        /// </summary>
        private bool ShouldUseAccumulation()
        {
            if (SelectedDataProduct != null)
            {
                if (SelectedDataProduct.Range.Units.Quantity.IsAccumulation)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Depends on ThresholdValue alone; the other threshold setters raise it anyway so bindings
        /// read it again.
        /// </summary>
        public bool IsThresholdDefined 
        { 
            get
            {
                return ThresholdValue != null;
            }
        }

        public string ThresholdDirection 
        { 
            get
            {
                return _thresholdDirection;
            }
            set
            {
                _thresholdDirection = value;
                OnPropertyChanged("ThresholdDirection");
                OnPropertyChanged("IsThresholdDefined");
            }
        }

        public double? ThresholdValue 
        { 
            get
            {
                return _thresholdValue;
            }
            set
            {
                // Equal values return early without raising events; null compared with null also
                // counts as equal.
                if (_thresholdValue.Equals(value))
                {
                    return;
                }
                _thresholdValue = value;
                OnPropertyChanged("ThresholdValue");
                OnPropertyChanged("IsThresholdDefined");
                OnPropertyChanged("IsValidForSave");
            }

        }

        public ObservableCollection<UnitOption> AvailableUnits 
        { 
            get
            {
                return _availableUnits;
            }
            set
            {
                _availableUnits = value;
                OnPropertyChanged("AvailableUnits");
            }
        }
        
        /// <summary>
        /// The setter stores the option only; the threshold number is kept as typed whichever unit
        /// is selected.
        /// </summary>
        public UnitOption ThresholdUnit 
        { 
            get
            {
                return _thresholdUnit;
            }
            set
            {
                _thresholdUnit = value;
                OnPropertyChanged("ThresholdUnit");
                OnPropertyChanged("IsThresholdDefined");
            }
        }
        
        public double ThresholdDelayInHour 
        { 
            get
            {
                return _thresholdDelayInHour;
            }
            set
            {
                // An unchanged delay returns early without raising events.
                if (_thresholdDelayInHour.Equals(value))
                {
                    return;
                }
                _thresholdDelayInHour = value;
                OnPropertyChanged("ThresholdDelayInHour");
                OnPropertyChanged("IsThresholdDefined");
            }
        }

        /// <summary>
        /// Copied in by SetCondition and written back unchanged by SaveCondition.
        /// </summary>
        public long ConditionId { get; set; }
        public int ConditionIndex { get; set; }

        /// <summary>
        /// Assumes a product is selected, which IsValidForSave checks. The delay is truncated to
        /// whole seconds: 1.5 hours gives 5400, while 0.0001 hours gives 0.36, which is stored as
        /// 0.
        /// </summary>
        public void SaveCondition()
        {
            var condition = new AlertCondition()
            {
                ConditionId = ConditionId,
                Name = Name,
                Description = Description,
                ProductId = SelectedDataProduct.ProductId,
                Discriminator = UseAccumulation ? "ACCUMULATION" : "THRESHOLD",
                TriggerIfOver = ThresholdDirection == "U",      //  up or down
                Threshold = ThresholdValue,
                DelayInSeconds = (long)(ThresholdDelayInHour * 3600),
                MeasureId = GetMeasureIdForSelected(),
                SequenceNumber = 0,
                Index = ConditionIndex
            };

            // Hands the rebuilt condition to the manager; this class keeps no reference to it.
            AlertManagerViewModel.Instance.UpdateCondition(condition);
        }

        /// <summary>
        /// Looks up the catalogue measure for the chosen unit; a missing service, no matching
        /// measure or any logged exception all give 0.
        /// </summary>
        private long GetMeasureIdForSelected()
        {
            try
            {
                var svc = ServiceLocator.Current.GetInstance<IProductCatalogueService>();

                if (svc == null)
                {
                    throw new Exception("No service.");
                }

                ProductMeasure pm = svc.GetMeasureForUnit(ThresholdUnit.Unit);

                if (pm != null)
                {
                    return pm.Id;
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(ex, "Error getting measure id for selected:");
            }
            return 0;
        }

        /// <summary>
        /// Loads a stored condition into the editor. A condition with ProductId 0 is treated as
        /// new, and only its id and index are taken. Otherwise the product is loaded first, because
        /// its setter clears the threshold and rebuilds AvailableUnits; the unit lookup and the
        /// threshold values must come after that.
        /// </summary>
        public async void SetCondition(AlertCondition condition)
        {
            ConditionId = condition.ConditionId;
            ConditionIndex = condition.Index;
            IsNewCondition = condition.ProductId == 0;
            OnPropertyChanged("IsNewCondition");

            if (IsNewCondition)
                return;

            Name = condition.Name;
            Description = condition.Description;

            var catSvc = ServiceLocator.Current.GetInstance<IProductCatalogueService>();

            if (catSvc == null)
                throw new Exception("No service.");

            SelectedDataProduct = await catSvc.GetLiveProductSummary(condition.ProductId);

            // With no stored measure, the product's RangeId is used as the measure id, and it is
            // written into the caller's condition.
            if (condition.MeasureId == null)
            {
                //  M2 does not support multiple units, so set the units to the one warehoused.
                condition.MeasureId = SelectedDataProduct.RangeId;
            }

            // Finds the stored measure among the user's measures by id.
            var measure = catSvc.AllUserMeasures().FirstOrDefault<ProductMeasure>(p => p.Id == condition.MeasureId.GetValueOrDefault());
            
            //  M2 has a spelling error. So we fix it here.
            if( measure == null && SyncedFromM2 && condition.M2UnitOfMeasure == "Degrees Farenheit" )
            {
                condition.M2UnitOfMeasure = "Degree Fahrenheit";

                measure = catSvc.AllUserMeasures().FirstOrDefault<ProductMeasure>(m => m.PhysicalPropertyName == condition.M2UnitOfMeasure);

                // Writes the found id, or null, back into the caller's condition object.
                condition.MeasureId = measure?.Id;
            }

            if (measure != null)
            {
                var theUnit = AvailableUnits.FirstOrDefault<UnitOption>(p => p.Unit == measure.Units);

                if( theUnit == null && SyncedFromM2 && !String.IsNullOrEmpty( condition.M2UnitOfMeasure ) )
                {
                    //  We cannot find the unit properly, so we try a string find on the unit name
                    theUnit = AvailableUnits.FirstOrDefault<UnitOption>(p => p.Unit.NameSingular == condition.M2UnitOfMeasure || p.Unit.NamePlural == condition.M2UnitOfMeasure);
                }

                // Can be null when neither the unit object nor the name matches; when no measure
                // was found, the default unit chosen by SetAvailableUnits stays.
                ThresholdUnit = theUnit;
            }

            // Converts seconds back to hours, so 5400 gives 1.5; a missing delay becomes 0.
            ThresholdDelayInHour = condition.DelayInSeconds.GetValueOrDefault() / 3600.0;
            // A missing direction becomes "D".
            ThresholdDirection = condition.TriggerIfOver.GetValueOrDefault() ? "U" : "D";
            // A missing threshold becomes 0, not null, so a loaded condition always counts as
            // having a threshold.
            ThresholdValue = condition.Threshold.GetValueOrDefault();

            OnPropertyChanged("IsThresholdDefined");

            UpdateThresholdDescription();
        }
    }

    /// <summary>
    /// Pairs a unit with the symbol shown for it; the symbol is also the key SetAvailableUnits uses
    /// to drop duplicates.
    /// </summary>
    public class UnitOption
    {
        public string DisplayString { get; set; }
        public IUnit Unit { get; set; }
    }
}
