/*
 * A shared settings object that tells a product browser which action buttons to show, which
 * product kinds to list, and what those buttons do. The three Set…Mode methods change the flags
 * together. Browse mode shows Launch and Add-to-MyEc and lifts both limits. The two select modes
 * show Select instead and limit the list to data or chart products. Button actions go to services
 * resolved from the service locator and then raise ExecProduct or AddProductToMyEc for listeners.
 * GetProductBrowserProperties returns the single instance held in the container and registers it
 * on first use, so every view shares these flags.
 */
using System;
using System.ComponentModel;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.CatalogueService.Model;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect2.ECCommonServices.MyEc;
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;
using Dalveno.EcoConnect2.ECCommonServices.Workspace;

namespace Dalveno.EcoConnect2.CatalogueService.ViewModel
{
    public class ProductBrowserProperties : INotifyPropertyChanged
    {
        #region implmentation

        /// <summary>
        /// These start values match what SetBrowseMode produces: Launch, Add and Info shown, Select
        /// hidden, and no limits.
        /// </summary>
        private bool _showLaunch = true;
        private bool _showSelect;
        private bool _showAddMEC = true;
        private bool _showInfo = true;
        private bool _limitToDataProduct;
        private bool _limitToChartProduct;


        public bool ShowLaunch
        {
            get => _showLaunch;
            set
            {
                _showLaunch = value;
                InvokePropertyChanged("ShowLaunch");
            }
        }

        public bool ShowSelect
        {
            get => _showSelect;
            set
            {
                _showSelect = value;
                InvokePropertyChanged("ShowSelect");
            }
        }

        public bool ShowAddMEC
        {
            get => _showAddMEC;
            set
            {
                _showAddMEC = value;
                InvokePropertyChanged("ShowAddMEC");
            }
        }

        public bool ShowInfo
        {
            get => _showInfo;
            set
            {
                _showInfo = value;
                InvokePropertyChanged("ShowInfo");
            }
        }

        public bool LimitToDataProduct
        {
            get => _limitToDataProduct;
            set
            {
                _limitToDataProduct = value;
                InvokePropertyChanged("LimitToDataProduct");
            }
        }

        public bool LimitToChartProduct
        {
            get => _limitToChartProduct;
            set
            {
                _limitToChartProduct = value;
                InvokePropertyChanged("LimitToChartProduct");
            }
        }

        public void SetSelectDataProductMode()
        {
            ShowInfo = true;
            ShowAddMEC = false;
            ShowLaunch = false;
            ShowSelect = true;
            LimitToDataProduct = true;
            LimitToChartProduct = false;
        }

        public void SetBrowseMode()
        {
            ShowInfo = true;
            ShowAddMEC = true;
            ShowLaunch = true;
            ShowSelect = false;
            LimitToDataProduct = false;
            LimitToChartProduct = false;
        }

        public void SetSelectChartProductMode()
        {
            ShowInfo = true;
            ShowAddMEC = false;
            ShowLaunch = false;
            ShowSelect = true;
            LimitToDataProduct = false;
            LimitToChartProduct = true;
        }

        #endregion

        #region Bindable properties / events

        public event ExecProductEventHandler ExecProduct;

        public void InvokeExecProduct(ProductSummary ps, string hint, bool isActiveDocument = true)
        {
            // Only the exact, case-sensitive hint "Open" is acted on here; any other hint only
            // reaches ExecProduct listeners.
            if (hint.Equals("Open"))
            {
                var epas = ServiceLocator.Current.GetInstance<IProductActionService>();
                if (epas != null)
                {
                    // The open request carries a TemporalAction with DefaultSettings set and the
                    // product's name as its initial name. isActiveDocument is passed through
                    // unchanged.
                    var temporalAction = new TemporalAction { DefaultSettings = true };
                    epas.ExecuteAction(new ProductActionItem
                    {
                        ProductId = ps.ProductId,
                        Action = new ProductAction
                        {
                            ProductClass = ps.ProductClass,
                            Hint = "Open",
                            ActionKey = ProductActionKey.Open
                        },
                        TemporalInfo = temporalAction,
                        InitialName = ps.Name
                    }, isActiveDocument);
                }

                // The tool view is closed whether or not an action service was found.
                var wm = ServiceLocator.Current.GetInstance<IWorkspaceManager>();
                wm?.CloseToolView();
            }

            // Raised after the open work, for every hint.
            if (ExecProduct != null) ExecProduct(this, new ExecProductEventArgs(ps, hint));
        }

        public event AddProductToMyEcEventHandler AddProductToMyEc;

        public void InvokeAddProductToMyEc(ProductSummary ps)
        {
            var epas = ServiceLocator.Current.GetInstance<IMyEcService>();
            // If no MyEc service comes back, nothing is added, but listeners below are still
            // notified.
            epas?.AddSystemProduct(ps);

            if (AddProductToMyEc != null) AddProductToMyEc(this, new AddProductToMyEcEventArgs(ps));
        }

        #endregion

        #region Bindable properties / events

        public event PropertyChangedEventHandler PropertyChanged;

        public void InvokePropertyChanged(string propertyName)
        {
            var c = PropertyChanged;
            if (c != null)
                c(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// Resolves the shared instance. On any exception or a null result, it registers a factory
        /// in SimpleIoc.Default and resolves again. The retry goes through ServiceLocator.Current,
        /// so it only finds the new registration when the locator is backed by SimpleIoc.Default. A
        /// second null result throws.
        /// </summary>
        public static ProductBrowserProperties GetProductBrowserProperties()
        {
            ProductBrowserProperties pbp = null;
            try
            {
                pbp = ServiceLocator.Current.GetInstance<ProductBrowserProperties>();
                if (pbp == null) throw new Exception("Not found.");
            }
            catch (Exception)
            {
                // The true argument makes SimpleIoc create the instance at once, rather than on
                // first request.
                GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register(() =>
                {
                    return new ProductBrowserProperties();
                }, true);
                pbp = ServiceLocator.Current.GetInstance<ProductBrowserProperties>();
                if (pbp == null) throw new Exception("Not found.");
            }

            return pbp;
        }
    }
}
