/*
 * Plugs the four summary-table product classes into the host's product framework and builds their
 * viewers. On initialization it resolves the product action service and registers each class with
 * an icon and two actions, More info and Open table, naming this module as the handler. The host
 * later calls back through the viewer-module members. BuildNewInstanceState makes a default state
 * string for a new product. BuildView turns a class name plus a state string into a loader control
 * that starts loading its model. The class names used in registration, GetSupportedProductClasses,
 * BuildView and BuildNewInstanceState must stay in step.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.ModuleLocator;
using Dalveno.EcoConnect2.ECCommonServices.Product;
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;
using Dalveno.EcoConnect2.ECCommonServices.Product.Placeholder;

using Dalveno.EcoConnect2.Module.FwSys.TableViewer.Model;
using Dalveno.EcoConnect2.Module.FwSys.TableViewer;

using Prism.Ioc;
using Prism.Modularity;

namespace Dalveno.EcoConnect2.Module.FwSys
{
    /// <summary>
    /// Implements both the current Prism module interface and the older Prism one, so it can be
    /// loaded under either; both routes end in Initialize.
    /// </summary>
    public class FwSysModule :  IModule, IProductViewerModule, Microsoft.Practices.Prism.Modularity.IModule
    {
        public void Initialize()
        {
            // Resolved through the global service locator rather than the container passed to
            // OnInitialized, so the service has to be available there when initialization runs.
            IProductActionService productActionService = ServiceLocator.Current.GetInstance<IProductActionService>();
            RegisterProductClasses(productActionService);
        }

        #region Register Product Class
        private void RegisterProductClasses(IProductActionService productActionService)
        {
            string summarytable_icon_src = @"pack://application:,,,/Dalveno.EcoConnect2.Module.FwSys;component/image/GroupedSummary.png";
            string forecastsummarytable_icon_src = @"pack://application:,,,/Dalveno.EcoConnect2.Module.FwSys;component/image/FcGroupedSummary.png";

            string open_icon = "pack://application:,,,/Dalveno.EcoConnect2.Module.FwSys;component/image/LaunchGrpTbl.png";
            string info_icon = "pack://application:,,,/Dalveno.EcoConnect2.Module.FwSys;component/image/InfOn.png";

            // Grouped and plain summary tables share one class icon and the two forecast classes
            // share another; all four get the same open and info action icons.
            RegisterFsTableProductClass(productActionService, "SummaryDataTable", summarytable_icon_src, open_icon, info_icon);
            RegisterFsTableProductClass(productActionService, "GroupedSummaryDataSet", summarytable_icon_src, open_icon, info_icon);
            RegisterFsTableProductClass(productActionService, "ForecastSummaryDataTable", forecastsummarytable_icon_src, open_icon, info_icon);
            RegisterFsTableProductClass(productActionService, "ForecastSummaryTableSet", forecastsummarytable_icon_src, open_icon, info_icon);
        }

        /// <summary>
        /// Builds the two actions, More info then Open table, each tagged with the class name, and
        /// registers them with the class icon; passing this tells the service which module serves
        /// that class.
        /// </summary>
        private void RegisterFsTableProductClass(IProductActionService productActionService, string productClass, string classIcon, string openIcon, string infoIcon)
        {
            List<ProductAction> summarytable_actions = new List<ProductAction>();
            summarytable_actions.Add(new ProductAction
            {
                ProductClass = productClass,
                ActionKey = ProductActionKey.More_Info,
                Hint = "",
                Label = "More info",
                IconSource = infoIcon,
            });
            summarytable_actions.Add(new ProductAction
            {
                ProductClass = productClass,
                ActionKey = ProductActionKey.Open,
                Hint = "",
                Label = "Open table",
                IconSource = openIcon,
            });

            productActionService.RegisterProductClass(productClass, classIcon, summarytable_actions, this);
        }
        #endregion

        #region IProductViewerModule members
        /// <summary>
        /// Returns the same four class names registered in RegisterProductClasses, as a new list on
        /// each call.
        /// </summary>
        public List<string> GetSupportedProductClasses()
        {
            List<string> classNames = new List<string>();
            classNames.Add("SummaryDataTable");
            classNames.Add("ForecastSummaryDataTable");
            classNames.Add("ForecastSummaryTableSet");
            classNames.Add("GroupedSummaryDataSet");
            return classNames;
        }

        public IProductViewer BuildView(Dalveno.EcoConnect2.ECCommonServices.ProductAction.ProductActionItem actionItem)
        {
            return new PlaceholderViewer(actionItem);
        }

        /// <summary>
        /// Picks a model and loader by class name, seeds the model from the state string and starts
        /// loading before returning, so the caller gets a control that fills itself in once the
        /// model completes. Exceptions from parsing or loading reach the caller unchanged. A class
        /// outside the four names ends in an exception, and a null contentClass fails on the first
        /// Equals.
        /// </summary>
        public IProductViewer BuildView(string contentClass, string contentState)
        {
            try
            {
                if (contentClass.Equals("GroupedSummaryDataSet") || contentClass.Equals("SummaryDataTable"))
                {
                    GroupedTableProductModel model = new GroupedTableProductModel();
                    model.InitialiseFromStateString(contentState);

                    // The same state string is parsed a second time as serializable table data
                    // only to read IsHourly, which chooses between the hourly and the standard
                    // grouped loader.
                    var gtsd = SerializableProperties<GroupedTableSerializableData>.FromXmlString(contentState);
                    if(gtsd.IsHourly)
                    {
                        var grouped_hourly_loader = new GroupedHourlySummaryTableLoader()
                        {
                            ProductModel = model
                        };

                        grouped_hourly_loader.BeginLoad(model);

                        return grouped_hourly_loader;
                    }
                    else
                    {
                        var grouped_loader = new GroupedSummaryTableLoader()
                        {
                            ProductModel = model
                        };

                        grouped_loader.BeginLoad(model);

                        return grouped_loader;
                    }
                }
                else if (contentClass.Equals("ForecastSummaryTableSet") ||
                         contentClass.Equals("ForecastSummaryDataTable"))
                {
                    // Forecast classes have a single loader with no hourly variant.
                    ForecastGroupedTableProductModel model = new ForecastGroupedTableProductModel();
                    model.InitialiseFromStateString(contentState);

                    ForecastGroupedSummaryTableLoader data_loader = new ForecastGroupedSummaryTableLoader()
                    {
                        ProductModel = model
                    };

                    data_loader.BeginLoad(model);

                    return data_loader;
                }
            }
            catch (Exception)
            {
                throw;
            }

            throw new Exception("Unknow product class.");
        }

        public IProductPreviewer BuildPreviewer(string productClass)
        {
            // Return a base Placeholder as this module does not have any specific previewer.
            return new PlaceholderPreviewer();
        }

        /// <summary>
        /// Maps the action's product class to the matching model's default-state builder: the two
        /// grouped classes share GroupedTableProductModel and the two forecast classes share
        /// ForecastGroupedTableProductModel; any other class throws.
        /// </summary>
        public string BuildNewInstanceState(ProductActionItem productActionItem)
        {
            if(productActionItem.Action.ProductClass.Equals("GroupedSummaryDataSet"))
                return GroupedTableProductModel.BuildDefaultNewState(productActionItem);
            else if(productActionItem.Action.ProductClass.Equals("SummaryDataTable"))
                return GroupedTableProductModel.BuildDefaultNewState(productActionItem);
            else if(productActionItem.Action.ProductClass.Equals("ForecastSummaryTableSet"))
                return ForecastGroupedTableProductModel.BuildDefaultNewState(productActionItem);
            else if(productActionItem.Action.ProductClass.Equals("ForecastSummaryDataTable"))
                return ForecastGroupedTableProductModel.BuildDefaultNewState(productActionItem);

            throw new Exception("Unknow product class.");
        }

        /// <summary>
        /// Returns the stored state unchanged; the action item is not used.
        /// </summary>
        public string BuildReconstitudedInstanceState(ProductActionItem actionItem, string state)
        {
            return state;
        }
        #endregion

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            
        }

        /// <summary>
        /// Under the newer Prism interface this is the entry point, forwarding to the same
        /// registration path that Initialize runs.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
            Initialize();
        }
    }
}
