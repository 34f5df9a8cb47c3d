/*
 * Ties a report product box to one MyEc product and builds its viewer. Only the numeric id is
 * saved. When the id is set on load, the product is fetched from EcoConnectMyEcService through the
 * admin call, and through the owner call if that is refused as Forbidden. Assigning MyEcProduct
 * fills in the id, Name and HasProduct, and for a non-null product it also sets up product
 * variables and requests a view refresh. BuildProductViewer then turns the product and the base
 * time settings into a viewer.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect.EcoConnectFoundation.Models;
using Dalveno.EcoConnect.EcoConnectMyEcSvc;
using Dalveno.EcoConnect2.ECCommonServices.ModuleLocator;
using Dalveno.EcoConnect2.ECCommonServices.Product;
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

#endregion

namespace Dalveno.EcoConnect3.ECModReportManager.Model
{
    [Serializable]
    [CategoryOrder("Layout", 1)]
    [CategoryOrder("Product Details", 2)]
    [CategoryOrder("Footer & Header", 3)]
    [DisplayName("My EC Product")]
    public sealed class MyEcProductModel : ProductModel
    {
        [NonSerialized]
        private MyEcProduct _myEcProduct;
        private long _myEcProductId;
        [Browsable(false)]
        [XmlIgnore]
        [RefreshProperties(RefreshProperties.All)]
        public MyEcProduct MyEcProduct
        {
            get => _myEcProduct;
            set
            {
                // The field is set before the id, so the id setter finds the matching product and
                // returns without fetching it again. A null product sets the id to 0 and Name to
                // null and skips the setup below.
                _myEcProduct = value;
                MyEcProductId = _myEcProduct?.MyEcProductId ?? 0;

                Name = _myEcProduct?.Name;
                HasProduct = MyEcProduct != null;
                OnPropertyChanged("HasProduct");
                OnPropertyChanged("Name");
                OnPropertyChanged("MyEcProduct");
                if (_myEcProduct == null) return;
                SetProductVariables(_myEcProduct.ObjectClass);
                DispatchRefreshView();
            }
        }

        [Browsable(false)]
        [ReadOnly(true)]
        [XmlElement(Order = 18)]
        public long MyEcProductId
        {
            get => _myEcProductId;
            set
            {
                if (_myEcProductId == value) return;
                _myEcProductId = value;
                // Zero means no product, so nothing is fetched and MyEcProduct is left as it is.
                if (_myEcProductId == 0) return;
                if (MyEcProduct != null && MyEcProduct.MyEcProductId == _myEcProductId) return;
                try
                {
                    // Result blocks the caller until the service answers and wraps any failure in
                    // an AggregateException, which is why the HTTP status is read from
                    // InnerException below.
                    MyEcProduct = Task.Run(() =>  EcoConnectMyEcService.GetMyEcProductByIdAdmin(_myEcProductId)).Result;
                }
                catch (Exception e)
                {
                    var message = $"Error to get MyEcoconnect product by Admin {_myEcProductId}";
                    LogError($"{message}:{e}");
                    ErrorMessages.Add(message);
                    // Only a 403 from the admin call leads to the owner lookup. The admin message
                    // stays in ErrorMessages even if the owner call succeeds. If both calls fail,
                    // MyEcProductId keeps the new id while MyEcProduct keeps its previous value.
                    if (e.InnerException is System.Net.Http.HttpRequestException { StatusCode: System.Net.HttpStatusCode.Forbidden })
                    {
                        try
                        {
                            MyEcProduct = Task.Run(() =>  EcoConnectMyEcService.GetMyEcProductById(_myEcProductId)).Result;
                        }
                        catch (Exception ownerException)
                        {
                            message = $"Error to get MyEcoconnect product by owner {_myEcProductId}";
                            LogError($"{message}:{ownerException}");
                            ErrorMessages.Add(message);
                        }
                    }
                }
            }
        }

        protected override IProductViewer BuildProductViewer()
        {
            // Returns null when the base reports that no refresh is needed or when no product is
            // loaded.
            if (!NeedRefresh() || MyEcProduct == null) return null;
            // DefaultSettings is true only for the Latest time type. AnalysisStart is null when no
            // analysis time is chosen; otherwise it is that time converted to local time.
            var temporalActionState = new TemporalAction()
            {
                DefaultSettings = DataTimeType == EcProductTimeType.Latest,
                ValidityStart = FormatDateTime(ValidityStart),
                ValidityEnd = FormatDateTime(ValidityEnd),
                AnalysisStart = AnalysisTime?.AnalysisTime.ToLocalTime()
            };

            var product = MyEcProduct;
            // The viewer module is chosen by the product's object class, and the action item asks
            // it to show MyEc product details under the product's name.
            var productViewerModule = ServiceLocator.Current.GetInstance<IProductActionService>().GetViewerModuleForClass(product.ObjectClass);
            var productActionItem = new ProductActionItem()
            {
                MyEcId = product.MyEcProductId,
                MyEcCatId = product.CategoryId,
                Action =
                    new ProductAction()
                    {
                        ProductClass = product.ObjectClass,
                        ActionKey = ProductActionKey.ShowMyEcProductDetails,
                        Hint = "Select"
                    },
                InitialName = product.Name,
                TemporalInfo = temporalActionState
            };


            // The module combines the action item with the product's stored initialisation data,
            // and the resulting state builds the view for that object class.
            var initialisationData = productViewerModule.BuildReconstitudedInstanceState(productActionItem,
                product.ProductInitialisationData);
            return productViewerModule.BuildView(product.ObjectClass, initialisationData);
        }
    }
}
