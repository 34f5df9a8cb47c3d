/*
 * Switches the image module from its overview to a single-image view when a thumbnail is clicked.
 * OnThumbClick builds selection arguments from the clicked element's data and the current product,
 * and OnImageClicked then puts a new ImageViewContainer into the view model's CurrentView and
 * selects the clicked item there.
 */
using DALVENO.EcoConnect2.Module.Image.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace DALVENO.EcoConnect2.Module.Image.component
{
    public partial class ImageOverviewContainer : UserControl
    {
        public ImageOverviewContainer()
        {
            InitializeComponent();
        }

        private void OnThumbClick(object sender, RoutedEventArgs e)
        {
            var imageViewModel = DataContext as ImageViewModel;
            // Without a current model there is no ProductId to pass on, so the click is ignored.
            if (imageViewModel?.CurrentModel == null) return;

            // The clicked item comes from the sender's DataContext; if that is not an
            // ImageItemModel, the selected item passed on is null.
            OnImageClicked(sender, new ImageSelectedEventArgs(null, (sender as FrameworkElement)?.DataContext as Model2.ImageItemModel, imageViewModel.CurrentModel.ProductId));
        }

        private void OnImageClicked(object sender, ImageSelectedEventArgs e)
        {
            var imageViewModel = DataContext as ImageViewModel;
            if (imageViewModel == null) return;

            imageViewModel.CurrentView = new ImageViewContainer();
            imageViewModel.SelectedItem = e.SelectedItem;
        }
    }
}
