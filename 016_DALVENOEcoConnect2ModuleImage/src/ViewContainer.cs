/*
 * The image product viewer the module hands to a workspace document. Once the view model has the
 * live product summary, it builds the observation or forecast image model, shows it in an
 * ImageContainer, loads the default outline and then starts downloading the images.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Dalveno.EcoConnect.EcoConnectFoundation;
using Dalveno.EcoConnect2.ECCommonServices.Product;
using DALVENO.EcoConnect2.Module.Image.component;
using DALVENO.EcoConnect2.Module.Image.Model;
using DALVENO.EcoConnect2.Module.Image.Model2;
using DALVENO.EcoConnect2.Module.Image.ViewModels;

namespace DALVENO.EcoConnect2.Module.Image
{
    public class ViewContainer : UserControl, IProductViewer
    {
        private ImageViewProductModel _viewModel;
        private ImageProductModel _imageModel;

        public UIElement Viewer => this;

        public IProductModel ProductModel
        {
            get { return _viewModel; }
            set
            {
                if (_viewModel != null)
                    _viewModel.ModelUpdated -= OnModelUpdated;

                _viewModel = value as ImageViewProductModel;
                if (_viewModel == null)
                    return;

                _viewModel.ModelUpdated += OnModelUpdated;
                // The summary may have arrived before this viewer was given the model.
                if (_viewModel.ProductSummary != null)
                    OnModelUpdated(_viewModel, EventArgs.Empty);
            }
        }

        private void OnModelUpdated(object sender, EventArgs e)
        {
            if (_imageModel != null)
                return;

            try
            {
                _imageModel = ImageProductModelFactory.BuildImageProduct(_viewModel.ProductSummary);
                _imageModel.OnModelLoaded += OnImageModelLoaded;
                Content = new ImageContainer(_imageModel);
                _imageModel.LoadProductOutline();
            }
            catch
            {
                ErrorOnLoad?.Invoke(this, EventArgs.Empty);
            }
        }

        private void OnImageModelLoaded()
        {
            _imageModel.OnModelLoaded -= OnImageModelLoaded;
            if (_imageModel.Status == ImageProductModel.ModelStatus.Error)
            {
                ErrorOnLoad?.Invoke(this, EventArgs.Empty);
                return;
            }

            _imageModel.StartImageConnection();
            LoadCompleted?.Invoke(this, new ReportViewerEventArgs(this, _imageModel.ProductId));
        }

        public void OnLoad()
        {
        }

        public event EventHandler<ReportViewerEventArgs> LoadCompleted;

        public event EventHandler ErrorOnLoad;

        public void Dispose()
        {
            if (_viewModel != null)
                _viewModel.ModelUpdated -= OnModelUpdated;
            // A closed viewer leaves the synchronised playback and stops its own timer.
            if ((Content as FrameworkElement)?.DataContext is ImageViewModel imageViewModel)
            {
                imageViewModel.IsAnimating = false;
                imageViewModel.Dispose();
            }
        }
    }
}
