/*
 * Drives the Report Manager shell. It builds the list of available tools from the user's
 * capabilities, switches the current view and tool mode when a tool or home is chosen, and routes
 * Save, Publish, Generate and Delete commands to whichever view model backs the current view. The
 * can-execute checks read that same DataContext, so each command's availability follows the open
 * tool.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Ioc;
using Microsoft.Win32;
using Dalveno.EcoConnect.Distribution.ViewModel;
using Dalveno.EcoConnect.EcoConnectFoundation.Command;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using Dalveno.EcoConnect3.ECModReportManager.View;
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;
using Dalveno.EcoConnect2.ECCommonServices.Identity;
using Dalveno.EcoConnect3.ECModReportManager.Tools;

namespace Dalveno.EcoConnect3.ECModReportManager.ViewModel
{
    public class AppViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Tools are built first. Home() then sets the initial view and mode None before the
        /// commands that read CurrentSelectedView are created.
        /// </summary>
        public AppViewModel()
        {
            ConstructTools();
            OpenToolCommand = new Command(OpenTool);
            HomeCommand = new Command((param) => Home());
            Home();
            SaveCommand = new Command((param) => Save(), (canExecute) => CanSave());
            GenerateReportCommand = new Command((param) => GenerateReport(), (canExecute) => CanGenerateAndSaveReport());
            PublishTemplateCommand = new Command((parm) => PublishTemplate(), (canExecute) => CanGenerateAndSaveReport());
            DeleteTemplateCommand = new Command((param) => DeleteTemplate(), (canExecute) => CanDeleteTemplate());
        }

        public ObservableCollection<IToolProvider> HomeTools { get; set; }
        
        public UserControl CurrentSelectedView { get; set; }

        public ICommand OpenToolCommand { get; set; }
        public ICommand HomeCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand PublishTemplateCommand { get; set; }
        public ICommand DeleteTemplateCommand { get; set; }
        public ICommand GenerateReportCommand { get; set; }
        /// <summary>
        /// True for every mode except None, so Save shows once any tool is open.
        /// </summary>
        public bool IsSaveVisible => CurrentToolMode != Model.ToolMode.None;
        public Model.ToolMode CurrentToolMode { get; set; }
        public bool IsEditMode => CurrentToolMode == Model.ToolMode.EditMode;

        /// <summary>
        /// Adds the template tool only with REPORT-TEMPLATE and the distribution tool only with
        /// DISTRIBUTION-LIST, while scheduling is always added last.
        /// </summary>
        void ConstructTools()
        {
            HomeTools = new ObservableCollection<IToolProvider>();
            var credManager = SimpleIoc.Default.GetInstance<ICredentialManager>();
            if (credManager.HasCapability("REPORT-TEMPLATE"))
            {
                HomeTools.Add(new ReportTemplateTool());
            }

            if (credManager.HasCapability("DISTRIBUTION-LIST"))
            {
                HomeTools.Add(new DistributionListTool());
            }

            HomeTools.Add(new SchedulingTool());
            OnPropertyChanged(nameof(HomeTools));
        }

        /// <summary>
        /// Maps the chosen provider's type to a tool mode and shows its view. A non-provider
        /// argument is ignored, and an unknown provider gets mode None.
        /// </summary>
        void OpenTool(object obj)
        {
            var tool = obj as IToolProvider;
            if (tool == null) return;
            switch (tool)
            {
                case ReportTemplateTool:
                    CurrentToolMode = Model.ToolMode.EditMode;
                    break;
                case DistributionListTool:
                    CurrentToolMode = Model.ToolMode.DistributionMode;
                    break;
                case SchedulingTool:
                    CurrentToolMode = Model.ToolMode.ScheduleMode;
                    break;
                default:
                    CurrentToolMode = Model.ToolMode.None;
                    break;
            }
            
            CurrentSelectedView = tool.View as UserControl;
            // IsEditMode and IsSaveVisible are computed from CurrentToolMode and have no setters,
            // so they are raised here explicitly after the mode changes.
            OnPropertyChanged(nameof(CurrentSelectedView));
            OnPropertyChanged(nameof(CurrentToolMode));
            OnPropertyChanged(nameof(IsEditMode));
            OnPropertyChanged(nameof(IsSaveVisible));
        }

        /// <summary>
        /// Dispatches on the current DataContext type: template, then distribution list, then
        /// scheduling. The first match saves and returns; no match does nothing.
        /// </summary>
        void Save()
        {
            var viewModel = CurrentSelectedView.DataContext as ReportTemplateViewModel;
            if (viewModel != null)
            {
                viewModel.SaveAsTemplate();
                return;
            }
            var distributionModel = CurrentSelectedView.DataContext as DistributionViewModelBase;
            if(distributionModel != null)
            {
                distributionModel.SaveDistributionList();
                return;
            }
            var schedulingModel = CurrentSelectedView.DataContext as SchedulingViewModel;
            if(schedulingModel != null)
            {
                schedulingModel.SaveScheduling();
            }
        }

        /// <summary>
        /// Save availability depends on the mode. EditMode reuses the report check, and
        /// distribution needs at least one selected recipient. Scheduling needs both ids above zero
        /// and a blank warning; for example, template 3 with list null gives false, and template 3
        /// with list 5 and an empty WarningMsg gives true.
        /// </summary>
        bool CanSave()
        {
            switch (CurrentToolMode)
            {
                case Model.ToolMode.EditMode:
                    return CanGenerateAndSaveReport();
                case Model.ToolMode.DistributionMode:
                    var dListViewModel = CurrentSelectedView.DataContext as DistributionViewModelBase;
                    if (dListViewModel == null) return false;
                    return dListViewModel.SelectedRecipients.Any();
                case Model.ToolMode.ScheduleMode:
                    var scheduleViewModel = CurrentSelectedView.DataContext as SchedulingViewModel;
                    if(scheduleViewModel == null) return false;
                    if (scheduleViewModel.SelectedReportTemplateId is null or <= 0) return false;
                    if (scheduleViewModel.SelectedDistributionListId is null or <= 0) return false;
                    return string.IsNullOrWhiteSpace(scheduleViewModel.WarningMsg);
                default:
                    return false;
            }
        }


        /// <summary>
        /// Same save as Save's template branch, but passes the current time.
        /// </summary>
        void PublishTemplate()
        {
            var viewModel = CurrentSelectedView.DataContext as ReportTemplateViewModel;
            if (viewModel == null) return;
            viewModel.SaveAsTemplate(DateTime.Now);
        }


        /// <summary>
        /// Asks for a PDF path, and generates only when the dialog returns true; cancelling or
        /// closing it returns null or false and aborts.
        /// </summary>
        void GenerateReport()
        {
            var viewModel = CurrentSelectedView.DataContext as ReportTemplateViewModel;
            if (viewModel == null) return;
            var saveDialog = new SaveFileDialog
            {
                Title = "Save Report",
                Filter = "pdf|*.pdf",
                AddExtension = true,
            };
            if (saveDialog.ShowDialog() != true) return;
            viewModel.GenerateReport(saveDialog.FileName);
        }

        /// <summary>
        /// True only when no model in any document has errors and at least one document has a
        /// model. For example, one erroring model gives false even if others are fine, and
        /// documents with no models also give false.
        /// </summary>
        bool CanGenerateAndSaveReport()
        {
            var viewModel = (CurrentSelectedView as UserControl)?.DataContext as ReportTemplateViewModel;
            if (viewModel == null) return false;
            if (!viewModel.Documents.Any(d => d.Models.Any(m => m.HasErrors)))
            {
                return viewModel.Documents.Any(d => d.Models.Any());
            }

            return false;
        }

        void DeleteTemplate()
        {
            var viewModel = CurrentSelectedView?.DataContext as ReportTemplateViewModel;
            if (viewModel == null) return;
            viewModel.DeleteCurrentTemplate();
        }

        /// <summary>
        /// Deleting needs the user to own the template and CurrentTemplateId to be above zero; a
        /// null id fails the is &gt; 0 pattern.
        /// </summary>
        bool CanDeleteTemplate()
        {
            var viewModel = CurrentSelectedView?.DataContext as ReportTemplateViewModel;
            if (viewModel == null) return false;
            if (viewModel.IsTemplateOwner == false) return false;
            return viewModel.CurrentTemplateId is > 0;
        }


        /// <summary>
        /// Builds a fresh ReportHome bound to this view model and resets the mode to None, which
        /// hides Save and disables the mode-based commands.
        /// </summary>
        void Home()
        {
            CurrentSelectedView = new ReportHome(this);
            OnPropertyChanged(nameof(CurrentSelectedView));
            CurrentToolMode = Model.ToolMode.None;
            OnPropertyChanged(nameof(CurrentToolMode));
            OnPropertyChanged(nameof(IsEditMode));
            OnPropertyChanged(nameof(IsSaveVisible));
        }
    }
}
