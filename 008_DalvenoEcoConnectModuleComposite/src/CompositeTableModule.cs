/*
 * Registers the "ForecastCompositeValueTable" product class with the product action service,
 * together with its icons and two actions, and builds the viewer for that class. When a product is
 * opened, `BuildNewInstanceState` packs its id, class and temporal info into XML.
 * `BuildReconstitudedInstanceState` passes saved state through unchanged. `BuildView` turns that
 * XML back into a `CompositeTableViewModel` and wraps it in a `ForecastCompositeTableViewer`.
 * Registration runs from `OnInitialized` through `Initialize`.
 */
using ChartViewer.Preprocessor;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect.EcoConnectFoundation;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using Dalveno.EcoConnect.Module.CompositeTableSys.Model;
using Dalveno.EcoConnect.Module.CompositeTableSys.ViewModel;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect2.ECCommonServices.Catalogue;
using Dalveno.EcoConnect2.ECCommonServices.ModuleLocator;
using Dalveno.EcoConnect2.ECCommonServices.Product;
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;
using Prism.Ioc;
using Prism.Modularity;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Serialization;
using Dalveno.EcoConnect.Module.CompositeTableSys.Viewer;
using EcoConnectProductSvc;
using CommonElements.UnitOfMeasure;

namespace Dalveno.EcoConnect.Module.CompositeTableSys;

public class CompositeTableModule : IModule, IProductViewerModule, Microsoft.Practices.Prism.Modularity.IModule
{
    /// <summary>
    /// Rejects any other product class with an exception, so state is only ever produced for the
    /// single class listed by `GetSupportedProductClasses`; the XML it returns is what `BuildView`
    /// later receives as `contentState`.
    /// </summary>
    public string BuildNewInstanceState(ProductActionItem productActionItem)
    {
        var productClass = productActionItem.Action.ProductClass;
        if (productClass != "ForecastCompositeValueTable")
        {
            throw new Exception("Invalid product class: " + productClass);
        }
        var state = new ForecastCompositeTableSerializableData
        {
            ProductId = productActionItem.ProductId,
            ProductClass = productClass,
            TemporalInfo = productActionItem.TemporalInfo
        };

        return SerializableProperties<ForecastCompositeTableSerializableData>.ToXml(state);
    }

    public IProductPreviewer BuildPreviewer(string productClass)
    {
        // No previewer is offered for any product class; callers receive null.
        return null;
    }

    /// <summary>
    /// Saved state is already the XML written by `BuildNewInstanceState`, so it is returned
    /// untouched and can go straight to `BuildView`.
    /// </summary>
    public string BuildReconstitudedInstanceState(ProductActionItem actionItem, string state)
    {
        return state;
    }

    public IProductViewer BuildView(string contentClass, string contentState)
    {
        var deserializeData =
            SerializableProperties<ForecastCompositeTableSerializableData>.FromXmlString(contentState);

        // Initializer order matters: `ProductId` is assigned last because its setter starts
        // loading, and that load reads `RequireDate` (the validity start) to choose the first day
        // shown.
        var viewModel = new CompositeTableViewModel
        {
            ProductClass = deserializeData.ProductClass,
            RequireDate = deserializeData.TemporalInfo.ValidityStart,
            ProductId = deserializeData.ProductId
        };
        return new ForecastCompositeTableViewer(viewModel);
    }

    public List<string> GetSupportedProductClasses()
    {
        return new List<string> { "ForecastCompositeValueTable" };
    }

    public void Initialize()
    {
        // The action service is resolved from the global service locator rather than from the
        // Prism container passed to `OnInitialized`.
        var productActionService = ServiceLocator.Current.GetInstance<IProductActionService>();
        RegisterProductClasses(productActionService);
    }

    private void RegisterProductClasses(IProductActionService productActionService)
    {
        var defaultIconPath = "pack://application:,,,/Dalveno.EcoConnect2.Module.FwSys;component/image/FcGroupedSummary.png";
        var launcherIconPath = "pack://application:,,,/Dalveno.EcoConnect2.Module.FwSys;component/image/LaunchGrpTbl.png";
        var infoIconPath = "pack://application:,,,/Dalveno.EcoConnect2.Module.FwSys;component/image/InfOn.png";
        var newForecastProductClass = "ForecastCompositeValueTable";


        // Two actions are registered for the class: "More info" maps to `OpenSummary` and "Open
        // table" maps to `OpenProduct`; each has its own icon and an empty hint.
        var actions = new List<ProductAction>
            {
                new()
                {
                    ProductClass = newForecastProductClass,
                    ActionKey = ProductActionKey.OpenSummary,
                    Hint = "",
                    Label = "More info",
                    IconSource = infoIconPath
                },
                new()
                {
                    ProductClass = newForecastProductClass,
                    ActionKey = ProductActionKey.OpenProduct,
                    Hint = "",
                    Label = "Open table",
                    IconSource = launcherIconPath
                }
            };
        
        // Passing `this` lets the action service call back into this module's
        // `BuildNewInstanceState` and `BuildView` for products of this class.
        productActionService.RegisterProductClass(
            newForecastProductClass,
            defaultIconPath,
            actions,
            this);
    }

    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
    }

    /// <summary>
    /// Prism's container-based initialization is routed to the same registration used by the older
    /// `IModule.Initialize` entry point.
    /// </summary>
    public void OnInitialized(IContainerProvider containerProvider)
    {
        Initialize();
    }
}
