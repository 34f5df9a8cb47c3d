/*
 * A request for one of the user's My EcoConnect products: MyEcSelector shows the folders and the
 * products of the chosen folder, and ends the request with a selection or a cancel. Completed is
 * raised either way; HasSelection and ProductInfo tell the requester what was chosen.
 */
using System;
using System.Collections.Generic;
using Dalveno.EcoConnect.EcoConnectFoundation.Models;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect2.ECCommonServices.MyEc;
using Microsoft.Practices.ServiceLocation;

namespace Dalveno.EcoConnect3.MyEcSys3.ViewModel
{
    public class RequestMyEcChartViewModel : NotifyPropertyChanged
    {
        private List<MyEcProduct> _folderProducts = new List<MyEcProduct>();

        public event EventHandler Completed;

        public MyEcProduct ProductInfo { get; private set; }

        public bool HasSelection { get; private set; }

        public List<MyEcProduct> FolderProducts
        {
            get => _folderProducts;
            private set
            {
                _folderProducts = value;
                OnPropertyChanged("FolderProducts");
            }
        }

        public void SelectFolder(Category folder)
        {
            FolderProducts = folder == null
                ? new List<MyEcProduct>()
                : ServiceLocator.Current.GetInstance<IMyEcService>().GetFolderProducts(folder.CategoryId);
        }

        public void Select(MyEcProduct product)
        {
            ProductInfo = product;
            HasSelection = product != null;
            Completed?.Invoke(this, EventArgs.Empty);
        }

        public void Cancel()
        {
            Select(null);
        }
    }
}
