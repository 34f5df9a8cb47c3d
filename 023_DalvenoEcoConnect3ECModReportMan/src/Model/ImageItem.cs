/*
 * Wraps an image record from the image service by copying its id, data and validity time, and adds
 * a BitmapImage slot that the constructor leaves unset.
 */
#region Using Directives

using System.Windows.Media.Imaging;
using EcoConnectImageSvc.Models;

#endregion

namespace Dalveno.EcoConnect3.ECModReportManager.Model
{
    public class ImageItem : EcoConnectImageSvc.Models.ImageModel
    {
        public ImageItem(EcoConnectImageSvc.Models.ImageModel model)
        {
            ImageId = model.ImageId;
            ImageData = model.ImageData;
            ValidityTime = model.ValidityTime;
        }

        public BitmapImage Image { get; set; }
    }
}
