/*
 * Acts as the map product viewer: it exposes itself as the Viewer element, keeps any product model
 * it is given as a MapViewModel, and makes that model the data context for the markup's bindings.
 */
using Dalveno.EcoConnect.EcoConnectFoundation;
using Dalveno.EcoConnect2.ECCommonServices.Product;
using Dalveno.EcoConnect2.Module.MapViewer.model;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Dalveno.EcoConnect2.Module.MapViewer.view
{
    public partial class ViewImpl : UserControl, IProductViewer
    {

        public ViewImpl()
        {
            InitializeComponent(); 
            Viewer = this;

        }


        #region implementing IProductViewer

        public UIElement Viewer { get; private set; }

        public IProductModel ProductModel
        {
            get { return ViewModel; }

            set
            {
                // The as cast yields null for a model that is not a MapViewModel, so the getter
                // then returns null and the data context is cleared.
                ViewModel = value as MapViewModel;
                InitializeModelBinding();
            }
        }

        private void InitializeModelBinding()
        {
            DataContext = ViewModel;
        }

        private MapViewModel ViewModel { get; set; }

        public void OnLoad()
        {
 
        }

        public event EventHandler<ReportViewerEventArgs> LoadCompleted;
        public event EventHandler ErrorOnLoad;

        public void Dispose()
        {

        }

        #endregion

    }
}
