/*
 * Builds the list of tools the signed-in user may launch and opens a chosen tool inside a host
 * frame. At construction Refresh fetches every tool from the product action service and keeps
 * those whose launch requirement matches the user's capabilities from the credential manager. The
 * view binds to Tools and to OpenToolCommand, whose parameter is the clicked tool.
 */
using FirstFloor.ModernUI.Windows.Controls;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect.EcoConnectFoundation.Command;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using Dalveno.EcoConnect2.ECCommonServices.Identity;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;
using Dalveno.EcoConnect3.ECModChartBuilder;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Dalveno.EcoConnectDesktop.ToolsHome.model
{
    public class ToolsViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Host frame whose content is replaced when a tool opens; when it is null, opening does
        /// nothing.
        /// </summary>
        private readonly ModernFrame _parentFrame;

        public ToolsViewModel(ModernFrame parentFrame)
        {
            Tools = new ObservableCollection<IToolProvider>();
            _parentFrame = parentFrame;
            Refresh();

            OpenToolCommand = new Command(OpenTool);
        }

        public ObservableCollection<IToolProvider> Tools { get; }
        public System.Windows.Input.ICommand OpenToolCommand { get; set; }

        private void OpenTool(object obj)
        {
            if (_parentFrame == null) return;
            if (obj is not IToolProvider tool) return;

            var toolContainerFrame = new ToolContainerFrame();
            toolContainerFrame.SetProvider(tool);

            _parentFrame.Content = toolContainerFrame;
        }

        /// <summary>
        /// Rebuilds Tools from scratch. When the product action service is missing the list stays
        /// empty, and a failure is logged and leaves whatever was added so far.
        /// </summary>
        private void Refresh()
        {
            Tools.Clear();
            try
            {
                var productActionService = ServiceLocator.Current.GetInstance<IProductActionService>();
                var credentialManager = ServiceLocator.Current.GetInstance<ICredentialManager>();
                if (productActionService == null) return;

                var toolProviders = productActionService.AllTools();

                foreach (var toolProvider in toolProviders)
                {
                    if (CheckCapabilityRequirements(toolProvider, credentialManager.Capabilities))
                    {
                        Tools.Add(toolProvider);
                    }
                }

                OnPropertyChanged(nameof(Tools));
            }
            catch (Exception e)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(e, "Error refreshing tools:");
            }
        }

        /// <summary>
        /// A tool is shown when its requirement list is empty or shares at least one entry with the
        /// user's capabilities; for example a tool needing ["A","B"] is shown to a user holding
        /// only ["B"]. Any exception hides the tool.
        /// </summary>
        private bool CheckCapabilityRequirements(IToolProvider tool, List<string> capabilities)
        {
            try
            {
                var caps = tool.GetLaunchCapabilityRequirement();
                if (caps.Count > 0 && !caps.Any(capabilities.Contains))
                {
                    return false;
                }

                // For the chart builder this also sets CanCreateTemplate as a side effect, true
                // only when the user holds one of its additional capabilities, so the flag is
                // recomputed whenever the list is rebuilt.
                if (tool is ChartBuilderModule chartBuilderModule)
                {
                    var newCaps = chartBuilderModule.GetAdditionalCapabilityRequirement();
                    chartBuilderModule.CanCreateTemplate = newCaps.Any(capabilities.Contains);
                }
            }
            catch (Exception e)
            {
                return false;
            }

            return true;
        }

    }
}
