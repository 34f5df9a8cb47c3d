using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ChartViewer;
using Dalveno.EcoConnect2.ECCommonServices.ModuleLocator;
using Dalveno.EcoConnect2.ECCommonServices.Product;
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;
using Microsoft.Practices.ServiceLocation;
using Prism.Ioc;
using Prism.Modularity;

namespace DALVENO.EcoConnect3.Module.Chart
{
    /// <summary>
    /// Shows chart products (data streams and composite values, and My EcoConnect charts, which
    /// carry their chart definition) in the chart viewer.
    /// </summary>
    public class ChartModule : IModule, IProductViewerModule, Microsoft.Practices.Prism.Modularity.IModule
    {
        private static readonly string[] ProductClasses = { "TemporalForecastStream", "TemporalObservationDataStream", "CompositeValueProduct" };

        private const string ImagePath = "pack://application:,,,/Dalveno.EcoConnect2.CatalogueService;component/Images/";

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
            Initialize();
        }

        public void Initialize()
        {
            var productActionService = ServiceLocator.Current.GetInstance<IProductActionService>();
            RegisterProductClass(productActionService, "TemporalForecastStream", ImagePath + "ListFCDataIcon.png");
            RegisterProductClass(productActionService, "TemporalObservationDataStream", ImagePath + "ListObsDataIcon.png");
            RegisterProductClass(productActionService, "CompositeValueProduct", ImagePath + "ListCompIcon.png");
        }

        private void RegisterProductClass(IProductActionService productActionService, string productClass, string classIconSource)
        {
            var actions = new List<ProductAction>
            {
                new ProductAction
                {
                    ProductClass = productClass,
                    ActionKey = ProductActionKey.ViewInformation,
                    Hint = "",
                    Label = "More info",
                    IconSource = ImagePath + "InfOn.png"
                },
                new ProductAction
                {
                    ProductClass = productClass,
                    ActionKey = ProductActionKey.ViewInViewerWindow,
                    Hint = "",
                    Label = "Open chart",
                    IconSource = classIconSource
                }
            };
            productActionService.RegisterProductClass(productClass, classIconSource, actions, this);
        }

        public List<string> GetSupportedProductClasses()
        {
            return new List<string>(ProductClasses);
        }

        public IProductPreviewer BuildPreviewer(string productClass)
        {
            return null;
        }

        public string BuildNewInstanceState(ProductActionItem productActionItem)
        {
            return SerializableProperties<ChartSerializableData>.ToXml(new ChartSerializableData
            {
                ProductId = productActionItem.ProductId,
                ProductClass = productActionItem.Action.ProductClass,
                MyEcId = productActionItem.MyEcId,
                MyEcCatId = productActionItem.MyEcCatId,
                Name = productActionItem.InitialName,
                ChartXml = productActionItem.InitialisationData,
                TemporalInfo = productActionItem.TemporalInfo
            });
        }

        /// <summary>
        /// The state is either one this module built (a saved view), whose time settings the action
        /// replaces, or the chart definition of a My EcoConnect chart.
        /// </summary>
        public string BuildReconstitudedInstanceState(ProductActionItem actionItem, string state)
        {
            if (!IsChartState(state))
            {
                actionItem.InitialisationData = state;
                return BuildNewInstanceState(actionItem);
            }

            var data = SerializableProperties<ChartSerializableData>.FromXmlString(state);
            if (actionItem.TemporalInfo != null)
                data.TemporalInfo = actionItem.TemporalInfo;
            return SerializableProperties<ChartSerializableData>.ToXml(data);
        }

        public IProductViewer BuildView(string contentClass, string contentState)
        {
            var data = SerializableProperties<ChartSerializableData>.FromXmlString(contentState);
            var container = new ChartContainer
            {
                ProductId = data.ProductId,
                OverrideTemplate = data.ChartXml ?? ""
            };

            var temporal = data.TemporalInfo;
            if (temporal != null && !temporal.DefaultSettings)
            {
                container.ValidityStart = temporal.ValidityStart;
                container.ValidityEnd = temporal.ValidityEnd;
                container.AnalysisTime = temporal.AnalysisStart;
            }

            if (data.MyEcId != 0)
                container.SetMyEcView(data.MyEcId, data.MyEcCatId, contentClass, data.Name);

            return new ChartProductViewer(container, contentState);
        }

        private static bool IsChartState(string state)
        {
            try
            {
                return XElement.Parse(state).Name.LocalName == nameof(ChartSerializableData);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
