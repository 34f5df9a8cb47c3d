/*
 * Connects an image product model to the remote product and image services. The caller sets the
 * model first, then asks for an outline or an image. Each request runs as async void, awaits the
 * service, and ends in a callback. That callback either writes an error status into the model or
 * passes the data to SetProductOutline, SetImage or SkipImage. Only RetrieveProductOutlineAsync
 * checks that the model is set.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using EcoConnectProductSvc;
using EcoConnectProductSvc.Models;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.Logging;

namespace DALVENO.EcoConnect2.Module.Image.Model2
{
    public class ImageProductDataProvider : DependencyObject, IImageProductDataProvider
    {
        /// <summary>
        /// The model that every callback writes into.
        /// </summary>
        private ImageProductModel _model;

        public void SetModel(ImageProductModel model)
        {
            _model = model;
        }

        public void RetrieveProductOutlineAsync(DateTime dataStart, DateTime dataEnd)
        {
            if (_model == null)
                throw new Exception("Error creating load task - model not set.");

            var request = new ImageProductOutlineRequest
            {
                DataStart = dataStart,
                DataEnd = dataEnd,
                ProductId = _model.ProductId,
                IsObserved = _model is ObservationImageProductModel
            };

            ThreadedLoadProductOutline(request);
        }

        public void RetrieveNextImageAsync(long imageId)
        {
            ThreadedLoadImage(imageId);
        }

        /// <summary>
        /// This returns the service task directly, bypassing the callbacks and the model.
        /// </summary>
        public Task<EcoConnectImageSvc.Models.ImageModel> GetImageFromId(long imageId)
        {
            return EcoConnectImageSvc.EcoConnectImageService.GetImageById(imageId);
        }

        private void LoadModelCompletedCallback(ImageProductOutlineResponse imageProductResponse)
        {
            // A failed or missing response marks the model as errored without touching its
            // outline.
            if (imageProductResponse == null || !imageProductResponse.Succeeded)
            {
                _model.StatusMessage = "Error occurred loading product description.";
                _model.Status = ImageProductModel.ModelStatus.Error;
                return;
            }

            // Any exception from SetProductOutline is turned into an error status, for example
            // SingleOrDefault finding two matching series.
            try
            {
                _model.SetProductOutline(imageProductResponse.Product);
            }
            catch
            {
                _model.StatusMessage = "Error occurred loading product description.";
                _model.Status = ImageProductModel.ModelStatus.Error;
            }
        }

        private void LoadImageCompletedCallback(long imageId, EcoConnectImageSvc.Models.ImageModel imageModel)
        {
            try
            {
                // An image counts as failed when it is missing, has id 0 or has no data. Its id
                // goes to SkipImage.
                if (imageModel == null || imageModel.ImageId == 0 || imageModel.ImageData == null)
                {
                    _model.StatusMessage = "Error occurred loading image.";
                    _model.Status = ImageProductModel.ModelStatus.Error;
                    _model.SkipImage(imageId);
                    return;
                }
                _model.SetImage(imageModel);
            }
            catch
            {
                _model.StatusMessage = "Error occurred loading product description.";
                _model.Status = ImageProductModel.ModelStatus.Error;
                _model.SkipImage(imageId);
            }
        }

        /// <summary>
        /// Parameter is an object, so the pattern match maps null or a wrong type to a failed
        /// response.
        /// </summary>
        protected async void ThreadedLoadProductOutline(object reqWrapper)
        {
            var response = new ImageProductOutlineResponse();

            if (!(reqWrapper is ImageProductOutlineRequest request))
            {
                response.Succeeded = false;
                response.Message = "Invalid or missing product request.";
                LoadModelCompletedCallback(response);
                return;
            }

            try
            {
                var imageProduct = await EcoConnectProductImageService.GetImageProduct(
                    request.ProductId,
                    request.IsObserved,
                    request.DataStart,
                    request.DataEnd);
                // A null product leaves Succeeded at its default of false, so the callback reports
                // an error.
                if (imageProduct != null)
                {
                    response.Product = imageProduct;
                    response.Succeeded = true;
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                response.Succeeded = false;
                response.Message = message;
            }
            finally
            {
                // The finally block runs the callback once, whether the call succeeded or threw.
                LoadModelCompletedCallback(response);
            }
        }

        protected async void ThreadedLoadImage(object reqWrapper)
        {
            // An unboxing cast that throws for anything but a boxed long, before the try block.
            var imageId = (long)reqWrapper;
            // A placeholder holding the id, so the id is still available for the log message if
            // the service call throws.
            var imageModel = new EcoConnectImageSvc.Models.ImageModel { ImageId = imageId };

            try
            {
                imageModel = await EcoConnectImageSvc.EcoConnectImageService.GetImageById(imageModel.ImageId);
            }
            catch (Exception ex)
            {
                var logger = ServiceLocator.Current.GetInstance<ILoggingService>();
                logger?.LogException(ex, $"Error when loading image {imageModel.ImageId}");
                // A null image makes the callback treat the load as failed and skip it.
                imageModel = null;
            }
            finally
            {
                LoadImageCompletedCallback(imageId, imageModel);
            }
        }
    }

    /// <summary>
    /// The parameters of an outline request, carried from RetrieveProductOutlineAsync to the
    /// loader.
    /// </summary>
    public class ImageProductOutlineRequest
    {
        public long ProductId { get; set; }
        public DateTime DataStart { get; set; }
        public DateTime DataEnd { get; set; }
        public bool IsObserved { get; set; }
    }

    /// <summary>
    /// The result of an outline load. Product is set only when Succeeded is true.
    /// </summary>
    public class ImageProductOutlineResponse
    {
        public bool Succeeded { get; set; }
        public string Message { get; set; }
        public ImageProduct Product { get; set; }
    }
}
