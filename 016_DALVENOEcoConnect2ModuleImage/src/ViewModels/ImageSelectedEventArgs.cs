/*
 * Carries the image a user picked and the product it belongs to, to the overview (which opens the
 * single-image view) and to NotifyReportTemplate listeners.
 */
using System.Windows;
using DALVENO.EcoConnect2.Module.Image.Model2;

namespace DALVENO.EcoConnect2.Module.Image.ViewModels
{
    public class ImageSelectedEventArgs : RoutedEventArgs
    {
        public ImageSelectedEventArgs(RoutedEvent routedEvent, ImageItemModel selectedItem, long productId)
            : base(routedEvent)
        {
            SelectedItem = selectedItem;
            ProductId = productId;
        }

        public ImageItemModel SelectedItem { get; }

        public long ProductId { get; }
    }
}
