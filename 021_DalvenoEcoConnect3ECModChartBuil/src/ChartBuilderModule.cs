/*
 * Registers a chart-building tool with the host application as a Prism module. When Prism calls
 * OnInitialized, the module resolves IProductActionService from the global ServiceLocator and
 * registers itself as a tool provider. The CanCreateTemplate flag drives the name, the description
 * and the view, so set it before those are read. Each read of View builds a new MainContainer.
 */
using System.Collections.Generic;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;
using System.Windows;
using System.Windows.Controls;
using Dalveno.EcoConnect3.ECModChartBuilder.View;

namespace Dalveno.EcoConnect3.ECModChartBuilder
{
    public class ChartBuilderModule : Prism.Modularity.IModule, IToolProvider
    {
        private string _name = "Chart Builder";
        private string _description = "Tools creating your own data charts";

        public string IconSource
        {
            get { return @"/Dalveno.EcoConnect3.ECModChartBuilder;component/Images/Icon.png"; }
        }

        /// <summary>
        /// Initialize is reached through OnInitialized, and RegisterTypes adds nothing to the
        /// container.
        /// </summary>
        public void Initialize()
        {
            var svc = ServiceLocator.Current.GetInstance<IProductActionService>();
            svc.RegisterToolProvider(this);
        }

        /// <summary>
        /// With CanCreateTemplate false this gives "Chart Builder"; with it true it gives "Chart
        /// Builder and Template Creator".
        /// </summary>
        public string Name
        {
            get
            {
                if (!CanCreateTemplate)
                {
                    return this._name;
                }
                return this._name + " and Template Creator";
            }
        }

        /// <summary>
        /// The result ends with either "." or " and template.", for example "Tools creating your
        /// own data charts and template." when templates are allowed.
        /// </summary>
        public string Description
        {
            get
            {
                if (!CanCreateTemplate)
                {
                    return this._description + ".";
                }
                return this._description + " and template.";
            }
        }

        public string SettingsKey
        {
            get
            {
                return "EcApp:TOOL-CHART-BLD";
            }
        }

        /// <summary>
        /// The flag is passed in when the container is constructed, so a view built before
        /// CanCreateTemplate changes keeps the old value.
        /// </summary>
        public UIElement View
        {
            get
            {
                return new MainContainer(CanCreateTemplate);
            }
        }

        /// <summary>
        /// It defaults to false until something sets it.
        /// </summary>
        public bool CanCreateTemplate { get; set; }

        public List<string> GetLaunchCapabilityRequirement()
        {
            return new List<string>
                   {
                       "Run Chart Builder"
                   };
        }

        public List<string> GetAdditionalCapabilityRequirement()
        {
            return new List<string>
                   {
                       "Administrator"
                   };
        }

        public void RegisterTypes(Prism.Ioc.IContainerRegistry containerRegistry)
        {
        }

        public void OnInitialized(Prism.Ioc.IContainerProvider containerProvider)
        {

            Initialize();
        }
    }
}
