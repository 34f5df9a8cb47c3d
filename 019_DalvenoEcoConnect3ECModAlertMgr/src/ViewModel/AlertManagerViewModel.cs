/*
 * A single shared view model drives the alert manager screens by swapping two UI regions: the main
 * CurrentView and the EditView shown inside the editor. Commands built in the private constructor
 * lead the user between three areas: the home list of alert events from AlertServiceAdapter, the
 * settings list of alert definitions, and the definition editor with its conditions and
 * recipients. CurrentAlert is the shared editing state. Assigning it copies its recipients into
 * RecipientsViewModel.Instance and its conditions into CurrentConditions, and saving copies both
 * back before sending the alert to the adapter. It also tracks whether the product catalogue is
 * initialised and raises begin and complete events around a product selection. Dispose unhooks and
 * disposes the shared services and clears the instance, so the next Instance access builds a new
 * one.
 */
using FirstFloor.ModernUI.Windows.Controls;
using Microsoft.Practices.ServiceLocation;
using Newtonsoft.Json;
using Dalveno.EcoConnect.EcoConnectFoundation.Command;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect2.ECCommonServices.Catalogue;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect3.ECModAlertMgr.Components;
using Dalveno.EcoConnect3.ECModAlertMgr.Components.Editor;
using Dalveno.EcoConnect3.ECModAlertMgr.Models;
using Dalveno.EcoConnect3.ECModAlertMgr.Service;
using Dalveno.EcoConnect3.EcoConnectAlertSvc.Models;
using EcoConnectUserSvc.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dalveno.EcoConnect3.ECModAlertMgr.ViewModel
{
    public class AlertManagerViewModel : NotifyPropertyChanged, IDisposable
    {
        private UIElement _currentView;
        private UIElement _editView;
        private Alert _currentAlert;
        /// <summary>
        /// Backing field for the shared instance; Dispose sets it to null, and Instance then builds
        /// a new object lazily.
        /// </summary>
        private static AlertManagerViewModel _instance;
        private bool _isLoadingDefinition;
        private bool _productServiceInitialized;
        /// <summary>
        /// Held only when the catalogue was still uninitialised during a refresh, so that Dispose
        /// can remove the handler that was attached to it.
        /// </summary>
        private IProductCatalogueService _productCat;

        /// <summary>
        /// Creates the instance on first access or after Dispose. ReInstance replaces it
        /// unconditionally, so any code still holding the previous object keeps working with a
        /// separate view model.
        /// </summary>
        public static AlertManagerViewModel Instance => _instance ?? ReInstance();

        public static AlertManagerViewModel ReInstance()
        {
            _instance = new AlertManagerViewModel();
            return _instance;
        }

        private AlertManagerViewModel()
        {
            AcknowledgeAndCancelCommand = new Command(AcknowledgeAndCancelEvent);
            // Starts loading definitions on a thread-pool task without awaiting it. The settings
            // view therefore appears at once, IsLoadingDefinition stays true during the load, and
            // Alerts is replaced when the load finishes.
            ChangeSettingCommand = new Command(_ =>
            {
                Task.Run(async () => await LoadAlertDefinitions());
                NavigateToSettingHome();
            });
            CloseSettingCommand = new Command(_ => NavigateToHomeScreen());
            // The detail command is enabled only for alert events the current user owns, as
            // decided by CanView.
            ShowDetailCommand = new Command(ShowDetail, CanView);
            AddNewDefinitionCommand = new Command(_ => ModifyDefinition(new Alert()));
            ModifyDefinitionCommand = new Command(ModifyDefinition);
            DeleteDefinitionCommand = new Command(DeleteDefinition);
            CopyDefinitionCommand = new Command(CopyDefinition);
            // Save is enabled only while the recipients view model reports no invalid elements.
            SaveDefinitionCommand = new Command(_ => SaveCurrentDefinition(), (canExecute) => CanSave());
            CloseEditCommand = new Command(_ => CloseEditor());
            DeleteConditionCommand = new Command(DeleteCondition);
            // A new condition gets Index equal to the current count, so UpdateCondition appends it
            // instead of replacing an entry. For example, with three conditions the new one gets
            // index 3 and is added at the end.
            AddConditionCommand = new Command(_ => ModifyCondition(new AlertCondition { Index = CurrentConditions.Count }));
            ModifyConditionCommand = new Command(ModifyCondition);

            // Opens the home screen, then starts the event refresh without awaiting it; any
            // failure during the refresh is caught and logged inside RefreshAlertEventList.
            NavigateToHomeScreen();

            RefreshAlertEventList();

        }



        public bool ProductCatInitialised
        {
            get
            {
                return _productServiceInitialized;
            }

            set
            {
                _productServiceInitialized = value;
                OnPropertyChanged("ProductCatInitialised");
            }
        }

        public ICommand AcknowledgeAndCancelCommand { get; set; }

        public ICommand ShowDetailCommand { get; set; }

        public ICommand ChangeSettingCommand { get; set; }

        public ICommand CloseSettingCommand { get; set; }

        public ICommand AddNewDefinitionCommand { get; set; }

        public ICommand ModifyDefinitionCommand { get; set; }

        public ICommand DeleteDefinitionCommand { get; set; }

        public ICommand CopyDefinitionCommand { get; set; }

        public ICommand SaveDefinitionCommand { get; set; }

        public ICommand CloseEditCommand { get; set; }

        public ICommand DeleteConditionCommand { get; set; }

        public ICommand AddConditionCommand { get; set; }

        public ICommand ModifyConditionCommand { get; set; }

        public bool IsLoadingDefinition
        {
            get => _isLoadingDefinition;
            set
            {
                if (_isLoadingDefinition == value) return;
                _isLoadingDefinition = value;
                OnPropertyChanged("IsLoadingDefinition");
            }
        }

        public UIElement CurrentView
        {
            get => _currentView;
            set
            {
                if (_currentView == value) return;
                _currentView = value;
                OnPropertyChanged("CurrentView");
            }
        }

        public UIElement EditView
        {
            get => _editView;
            set
            {
                if (_editView == value) return;
                _editView = value;
                OnPropertyChanged("EditView");
            }
        }

        public ObservableCollection<Alert> Alerts { get; set; }

        public ObservableCollection<AlertCondition> CurrentConditions { get; set; }

        /// <summary>
        /// Stays "AND" until a CurrentAlert is assigned, because the CurrentAlert setter loads the
        /// alert's own expression.
        /// </summary>
        private string _conditionExpress = "AND";

        public string ConditionExpression
        {
            get => _conditionExpress;
            // Writes through to CurrentAlert.Definition, so a CurrentAlert with a Definition must
            // be assigned before this value changes.
            set
            {
                if (_conditionExpress == value) return;
                _conditionExpress = value;
                CurrentAlert.Definition.ConditionExpression = _conditionExpress;
                OnPropertyChanged("ConditionExpression");
            }
        }

        public Alert CurrentAlert
        {
            get => _currentAlert;
            // The value must be non-null and have Recipients, a Definition and Conditions, because
            // the ObservableCollection constructors throw on null. Recipients and conditions are
            // copied into new collections, so edits stay apart from the alert until
            // SaveCurrentDefinition copies them back. CurrentConditions is a plain property, so
            // its change is raised here explicitly.
            set
            {
                if (_currentAlert == value) return;
                _currentAlert = value;
                RecipientsViewModel.Instance.Recipients = new ObservableCollection<Dalveno.EcoConnect.EcoConnectFoundation.Models.RecipientModel>(_currentAlert.Recipients);
                CurrentConditions = new ObservableCollection<AlertCondition>(_currentAlert.Definition.Conditions);
                ConditionExpression = _currentAlert.Definition.ConditionExpression;
                OnPropertyChanged("CurrentAlert");
                OnPropertyChanged("CurrentConditions");
            }
        }

        private ObservableCollection<AlertEvent> _alertEvents = new ObservableCollection<AlertEvent>();

        /// <summary>
        /// Triggers the update of the list of Alert events.
        /// </summary>
        public async Task RefreshAlertEventList()
        {
            // Failures are logged and swallowed, so callers such as the acknowledge handler never
            // see them as exceptions.
            try
            {
                var productCat = ServiceLocator.Current.GetInstance<IProductCatalogueService>();
                ProductCatInitialised = productCat?.IsInitialised ?? false;

                // Subscribes only when the catalogue is not yet initialised. Removing the handler
                // before adding it keeps exactly one subscription across repeated refreshes.
                if (productCat != null && !productCat.IsInitialised)
                {
                    _productCat = productCat;
                    productCat.CatalogueUpdated -= OnCatalogueUpdated;
                    productCat.CatalogueUpdated += OnCatalogueUpdated;
                }
                
                OnPropertyChanged("ProductCatInitialised");

                var ads = AlertServiceAdapter.GetInstance();
                var result = await ads.GetCurrentAlertEvents();
                // The list is cleared only after the fetch succeeds, so a failed fetch leaves the
                // previous events on screen.
                AlertEvents.Clear();
                AlertEvents.AddRange(result);

                
            }
            catch (Exception exception)
            {
                var loggingService = ServiceLocator.Current.GetInstance<ILoggingService>();
                loggingService?.LogException(exception, "Alerts list invalid.");
            }
        }

        /// <summary>
        /// Raised by the catalogue; it re-reads the initialised flag so that bindings on
        /// ProductCatInitialised update.
        /// </summary>
        private void OnCatalogueUpdated(object sender, EventArgs e)
        {
            ProductCatInitialised = _productCat?.IsInitialised ?? false;
        }

        public ObservableCollection<AlertEvent> AlertEvents
        {
            get => _alertEvents;
            set
            {
                _alertEvents = value;
                OnPropertyChanged("AlertEvents");
            }
        }

        /// <summary>
        /// Set by ShowDetail before it switches to the detail view; it raises no change
        /// notification.
        /// </summary>
        public AlertEvent SelectedAlertEvent { get; set; }


        public ProductSummary ProductSelectorSelection { get; set; }

        public bool SelectionMade { get; set; }

        public event EventHandler ProductSelectComplete;
        private void InvokeProductSelectComplete()
        {
            var handler = ProductSelectComplete;
            handler?.Invoke(this, new EventArgs());
        }

        public event EventHandler ProductSelectBegin;

        private void InvokeProductSelectBegin()
        {
            var handler = ProductSelectBegin;
            handler?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Clears SelectionMade before raising the begin event; SetSelectedProduct completes the
        /// exchange.
        /// </summary>
        public void RequestProduct()
        {
            SelectionMade = false;
            InvokeProductSelectBegin();
        }

        /// <summary>
        /// A null product keeps the previous selection and leaves SelectionMade false, but the
        /// complete event is still raised, so handlers tell the outcome apart by SelectionMade.
        /// </summary>
        public void SetSelectedProduct(ProductSummary ps)
        {
            if (ps != null)
            {
                ProductSelectorSelection = ps;
                SelectionMade = true;
            }

            InvokeProductSelectComplete();
        }

        /// <summary>
        /// Updates the list of current conditions with the supplied condition
        /// </summary>
        public void UpdateCondition(AlertCondition newCondition)
        {
            // A positive ConditionId means a saved condition, which is matched by id. If no match
            // exists, the method returns without going back to the condition list. SingleOrDefault
            // throws if two entries share that id.
            if (newCondition.ConditionId > 0)
            {
                var cond = CurrentConditions.SingleOrDefault(c => c.ConditionId == newCondition.ConditionId);
                if (cond == null) return;
                var index = CurrentConditions.IndexOf(cond);
                CurrentConditions[index] = newCondition;
            }
            else if(newCondition.Index == CurrentConditions.Count)
            {
                CurrentConditions.Add(newCondition);
            }
            else
            {
                CurrentConditions[newCondition.Index] = newCondition;
            }


            OnPropertyChanged("CurrentConditions");
            SetConditionHomeView();
        }


        public void NavigateToRecipientDetail()
        {
            EditView = new EditRecipientDetail();
        }

        public void NavigateToRecipientHome()
        {
            EditView = new EditRecipientsHome();
        }

        /// <summary>
        /// The condition list binds directly to this view model, unlike ConditionEditor, which gets
        /// its own view model.
        /// </summary>
        public void SetConditionHomeView()
        {
            EditView = new EditConditionsHome()
            {
                DataContext = this
            };
        }



        /// <summary>
        /// After the user confirms, marks the event acknowledged, saves it through the adapter and
        /// reloads the event list; failures are logged and shown in a dialog.
        /// </summary>
        private async void AcknowledgeAndCancelEvent(object item)
        {
            if (!(item is AlertEvent alertEvent)) return;

            var msg = "Are you sure you want to acknowledge this alert?";

            if (ModernDialog.ShowMessage(msg, "Acknowledge alert", MessageBoxButton.YesNo) != MessageBoxResult.Yes) return;

            try
            {
                var adapter = AlertServiceAdapter.GetInstance();
                alertEvent.HasAcknowledged = true;
                await adapter.SaveEvent(alertEvent);

                await RefreshAlertEventList();
            }
            catch (Exception e)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(e, "Unable to acknowledge alert.");
                ModernDialog.ShowMessage("An error occurred acknowledging this alert.", "Acknowledge alert", MessageBoxButton.OK);
            }
        }

        private void ShowDetail(object item)
        {
            if (!(item is AlertEvent alertEvent)) return;
            SelectedAlertEvent = alertEvent;
            CurrentView = new AlertMessageDetail();
        }

        private bool CanView(object item)
        {
            if (!(item is AlertEvent alertEvent)) return false;
            return alertEvent.IsOwner;
        }

        public void NavigateToHomeScreen()
        {
            CurrentView = new AlertMessageHome();
        }


        /// <summary>
        /// Shows the editor page and then edits the given alert object itself; the CurrentAlert
        /// setter copies its recipients and conditions for editing.
        /// </summary>
        private void ModifyDefinition(object item)
        {
            if (!(item is Alert def)) return;
            CurrentView = new AlertEditMasterPage();
            CurrentAlert = def;
        }

        /// <summary>
        /// Deletes by the definition id after the user confirms, then reloads the whole definition
        /// list from the service.
        /// </summary>
        private async void DeleteDefinition(object item)
        {
            if (!(item is Alert def)) return;
            var msg = "Are you sure you want to delete this alert?";

            if (ModernDialog.ShowMessage(msg, "Delete confirmation", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                return;

            try
            {
                await AlertServiceAdapter.GetInstance().DeleteDefinitionById(def.Definition.AlertDefinitionId);
                await LoadAlertDefinitions();
            }
            catch (Exception e)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(e, "Unable to delete alert.");
                ModernDialog.ShowMessage("An error occurred deleting this alert.", "Delete alert", MessageBoxButton.OK);
            }
        }

        private void CopyDefinition(object item)
        {
            if (!(item is Alert def) || def.Definition == null) return;
            var dialog = new ModernDialog
            {
                Title = "Copy alert definition",
                Content = "This will create a copy of this alert and open it for editing.  Continue?"
            };
            dialog.Buttons = new Button[] { dialog.YesButton, dialog.NoButton };
            if (dialog.ShowDialog() != true)
                return;

            //We do set the condition IDs to zero, so that they create new entries.
            //We rename the definition to say it is a copy.
            //Finally we allow the person to edit.

            var copy = JsonConvert.DeserializeObject<Alert>(JsonConvert.SerializeObject(def));
            var newdef = copy.Definition;
            newdef.AlertDefinitionId = 0;
            newdef.Name = "Copy of " + def.Definition.Name;

            foreach (var cond in newdef.Conditions)
                cond.ConditionId = 0;

            if (newdef.DefaultAction != null)
            {
                // Zeroing these ids, like the definition and condition ids, means the copied
                // action and template are sent to the service without the original's ids.
                newdef.DefaultAction.ActionItemId = 0;
                newdef.DefaultAction.DistributionListId = 0;
            }

            if (newdef.MessageTemplate != null)
            {
                newdef.MessageTemplate.MessageTemplateId = 0;
            }

            CurrentAlert = copy;
            CurrentView = new AlertEditMasterPage();
        }


        /// <summary>
        /// Confirming returns to the settings list without sending anything; the edited copies stay
        /// in CurrentConditions and the recipients view model until the next CurrentAlert
        /// assignment replaces them.
        /// </summary>
        private void CloseEditor()
        {
            const string msg = "Close without saving?";

            var dialog = new ModernDialog
            {
                Title = "Exit Editor",
                Content = msg
            };
            dialog.Buttons = new Button[] { dialog.YesButton, dialog.NoButton };
            if (dialog.ShowDialog() != true)
                return;

            NavigateToSettingHome();
        }

        private async void SaveCurrentDefinition()
        {
            var adapter = AlertServiceAdapter.GetInstance();

            // The edited conditions and recipients are copied back into the alert before saving,
            // because the editor works on separate collections.
            CurrentAlert.Definition.Conditions = CurrentConditions.ToList();
            var vm = RecipientsViewModel.Instance;
            CurrentAlert.Recipients = vm.Recipients.ToList();




            try
            {
                // The returned id is stored on the definition, with null turned into 0, so a newly
                // created alert gets its id. On failure the editor stays open and the edits
                // remain.
                CurrentAlert.Definition.AlertDefinitionId = await adapter.SaveDefinition(CurrentAlert) ?? 0;
                await LoadAlertDefinitions();
                NavigateToSettingHome();
            }
            catch (Exception e)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(e, "Unable to save alert.");
                ModernDialog.ShowMessage("An error occurred saving this alert.", "Save alert", MessageBoxButton.OK);
            }
        }

        private bool CanSave()
        {

            return !RecipientsViewModel.Instance.AnyInvalidElements.Any();
        }

        /// <summary>
        /// A fresh editor view model is built for each edit. SyncedFromM2 is a nullable flag
        /// compared with true, so null counts as false.
        /// </summary>
        private void ModifyCondition(object conditionItem)
        {
            if (!(conditionItem is AlertCondition cond)) return;
            var cdvm = new ConditionEditorViewModel
            {
                SyncedFromM2 = CurrentAlert.Definition.SyncedFromM2 == true
            };

            cdvm.SetCondition(cond);

            EditView = new ConditionEditor
            {
                DataContext = cdvm
            };
        }


        private void DeleteCondition(object conditionItem)
        {
            if (!(conditionItem is AlertCondition cond)) return;

            const string msg = "Are you sure you want to delete this condition?";

            if (ModernDialog.ShowMessage(msg, "Delete confirmation", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                return;


            // Renumbers the remaining conditions so that each Index matches its position, which
            // UpdateCondition and AddConditionCommand rely on. For example, removing index 1 from
            // indices 0, 1 and 2 leaves indices 0 and 1.
            CurrentConditions.Remove(cond);
            for (var i = 0; i < CurrentConditions.Count; i++)
                CurrentConditions[i].Index = i;
            OnPropertyChanged("CurrentConditions");


        }




        private void NavigateToSettingHome()
        {
            CurrentView = new AlertSettingsHome();
        }

        /// <summary>
        /// Replaces Alerts with a new collection and raises the change for it. The finally block
        /// clears the loading flag even when the load throws, and the exception still reaches the
        /// caller.
        /// </summary>
        private async Task LoadAlertDefinitions()
        {
            IsLoadingDefinition = true;
            try
            {
                var adapter = AlertServiceAdapter.GetInstance();
                var definitions = await adapter.LoadAlerts();
                Alerts = new ObservableCollection<Alert>(definitions);
                OnPropertyChanged("Alerts");
            }
            finally
            {
                IsLoadingDefinition = false;
            }
        }

        /// <summary>
        /// Also disposes the shared adapter and the recipients view model, then clears the instance
        /// so that Instance builds a new view model.
        /// </summary>
        public void Dispose()
        {
            if (_productCat != null)
                _productCat.CatalogueUpdated -= OnCatalogueUpdated;
            AlertServiceAdapter.GetInstance().Dispose();
            RecipientsViewModel.Instance.Dispose();
            _instance = null;
        }
    }
}
