/*
 * Links a report element to a catalogue product. Setting ProductId loads the product summary
 * synchronously through IProductCatalogueService. The Product setter copies that summary's id,
 * name and external id onto the model and writes the id back into ProductId. That write ends at
 * ProductId's equality check or at the check on the loaded summary's id, so the two setters do not
 * loop. Building the view asks IProductActionService for the viewer module that matches the
 * product class. Date values are checked against the product's data range, and the results are
 * recorded through BaseModel's error store.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect2.ECCommonServices.Catalogue;
using Dalveno.EcoConnect2.ECCommonServices.ModuleLocator;
using Dalveno.EcoConnect2.ECCommonServices.Product;

namespace Dalveno.EcoConnect3.ECModReportManager.Model
{
    [Serializable]
    [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.CategoryOrder("Layout", 1)]
    [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.CategoryOrder("Product Details", 2)]
    [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.CategoryOrder("Footer & Header", 3)]
    [DisplayName(displayName: "Product")]
    public sealed class EcProductModel : ProductModel
    {
        /// <summary>
        /// The loaded summary is not serialized; after loading it is rebuilt by setting ProductId.
        /// </summary>
        [NonSerialized]
        private ProductSummary _productSummary;

        //use the public property to set value
        private long _productId = -1;

        /// <summary>
        /// The id starts at -1, and that starting value does not trigger a lookup.
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        [XmlElement(Order = 18)]
        public long ProductId
        {
            get => _productId;
            set
            {
                if (_productId == value) return;
                _productId = value;

                // An id of zero only records a message; it keeps the current summary and makes no
                // catalogue call.
                if (_productId == 0)
                {
                    ErrorMessages.Add($"Invalid product id {_productId}");
                    return;
                }

                // The lookup is skipped when the loaded summary already has this id, which is how
                // the write-back from the Product setter stops.
                if (Product == null || Product.ProductId != _productId)
                    try
                    {
                        var catalogueService = ServiceLocator.Current.GetInstance<IProductCatalogueService>();
                        // Result blocks the calling thread until the catalogue call finishes; a
                        // failure arrives as an exception and is caught below.
                        Product = Task.Run(() => catalogueService.UpdateProductSummaryInfo(_productId)).Result;
                    }
                    catch (Exception e)
                    {
                        var message = $"Error to get the product {_productId}";
                        LogError($"{message}:{e}");
                        ErrorMessages.Add(message);
                        // Clearing Product also clears the copied fields, but it keeps the
                        // requested id because that setter falls back to _productId.
                        Product = null;
                    }
            }
        }

        /// <summary>
        /// RefreshProperties.All makes a property grid re-read every property after a new product
        /// is set.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        [RefreshProperties(RefreshProperties.All)]
        public ProductSummary Product
        {
            get => _productSummary;
            set
            {
                _productSummary = value;
                ExternalProductId = _productSummary?.ExternalProductId;
                Name = _productSummary?.Name;
                HasProduct = _productSummary != null;
                ProductId = _productSummary?.ProductId ?? _productId;

                // For a null summary this returns before the class-specific variables are set and
                // before any view refresh.
                if (_productSummary == null)
                    return;

                SetProductVariables(_productSummary.ProductClass);
                DispatchRefreshView();
            }
        }

        protected override IProductViewer BuildProductViewer()
        {
            // Returns null when no refresh is needed or no product is loaded; otherwise it builds
            // a Select action with the time settings and asks the viewer module for a view.
            if (!NeedRefresh() || Product == null) return null;

            var temporalInfo =new Dalveno.EcoConnect2.ECCommonServices.ProductAction.TemporalAction
                {
                    DefaultSettings = DataTimeType == EcProductTimeType.Latest,
                    ValidityStart = FormatDateTime(ValidityStart),
                    ValidityEnd = FormatDateTime(ValidityEnd),
                    AnalysisStart = AnalysisTime?.AnalysisTime.ToLocalTime()
                };

                var moduleService = ServiceLocator.Current.GetInstance<Dalveno.EcoConnect2.ECCommonServices.ProductAction.IProductActionService>();
                var viewerModule = moduleService.GetViewerModuleForClass(Product.ProductClass);

                    var actionItem = new Dalveno.EcoConnect2.ECCommonServices.ProductAction.ProductActionItem
                    {
                        ProductId = Product.ProductId,
                        Action = new Dalveno.EcoConnect2.ECCommonServices.ProductAction.ProductAction
                        {
                            ProductClass = Product.ProductClass,
                            ActionKey = Dalveno.EcoConnect2.ECCommonServices.ProductAction.ProductActionKey.Select,
                            Hint = "Select"
                        },
                        InitialName = Product.Name,
                        TemporalInfo = temporalInfo
                    };

                    var newState = viewerModule.BuildNewInstanceState(actionItem);
                    return viewerModule.BuildView(Product.ProductClass, newState);
            
        }

        /// <summary>
        /// Fills in the date that was not chosen, using the product's initial extent. With an
        /// extent of 3600, a start of 10:00 gives an end of 11:00; for images, the end gives the
        /// start an hour earlier. A null date stays null.
        /// </summary>
        protected override void SetAnotherDate()
        {
            //for table only, we don't need set dates
            if (_productType == ProductType.Table) return;

            //for image and product
            if (_productType == ProductType.Image)
                //for image model, it will be the start date that will be overrided
                _validityStart = _validityEnd?.AddSeconds(-1 * Product.InitialExtentSeconds);
            else
                _validityEnd = _validityStart?.AddSeconds(Product.InitialExtentSeconds);
        }

        protected override void GetAvailableAnalysiseTime()
        {
            //no need to check the analysis time when the start date is out of the product data period
            if (Product != null)
                if (ValidityStart <= Product.DataStart.GetValueOrDefault().ToLocalTime())
                    return;

            var catalog = ServiceLocator.Current.GetInstance<IProductCatalogueService>();
            // The catalogue is queried with the forecast-control id (0 when unset), the start
            // converted to UTC, and a count of 1.
            var times = Task.Run(() => catalog.GetAvailableForecasts(ForecastControlProductId.GetValueOrDefault(),
                ValidityStart.GetValueOrDefault().ToUniversalTime(), 1)).Result;

            AvailableAnalysisTimes = times;
        }

        protected override void DateTimeValidate(Nullable<DateTime> dateTime,
            [CallerMemberName] string propertyName = null)
        {
            if (Product == null)
                return;

            var message =
                $"Datetime range should be in {_productSummary.DataStart.GetValueOrDefault().ToLocalTime()} and {_productSummary.DataEnd.GetValueOrDefault().ToLocalTime()}";

            // Dates are checked when the time type is FixedTime or a date is given; otherwise the
            // message is removed. RemoveError matches exact text, so it clears only an entry that
            // carries the current range text.
            if (_productTimeType == EcProductTimeType.FixedTime || dateTime != null)
            {
                if(IsValidDateTime(dateTime))
                    RemoveError(propertyName, message);
                else
                {
                    AddError(propertyName, message);
                }
            }
            else
            {
                RemoveError(propertyName, message);
            }

        }
        
        protected override bool IsValidDateTime(Nullable<DateTime> dateTime)
        {
            // These are lifted comparisons, so a null date or a null Product gives false; under
            // FixedTime, a null date is therefore recorded as an error.
            return dateTime >= Product?.DataStart.GetValueOrDefault().ToLocalTime() && dateTime <= Product?.DataEnd.GetValueOrDefault().ToLocalTime() ;
        }
    }
}
