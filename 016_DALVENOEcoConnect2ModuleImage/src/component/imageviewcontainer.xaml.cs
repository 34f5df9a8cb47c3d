/*
 * Hosts the single-image view: a viewer, a scrub list and a toolbar, whose handlers drive them
 * directly. Toggle handlers flip the visibility of the scrub list, the toolbar or the viewer's
 * thumbnail. Zoom handlers forward to the viewer. Hovering a list entry writes the item into the
 * view model's SelectedItem, the same property that ImageOverviewContainer sets when it opens this
 * view.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DALVENO.EcoConnect2.Module.Image.Model2;
using DALVENO.EcoConnect2.Module.Image.ViewModels;

namespace DALVENO.EcoConnect2.Module.Image.component
{
    public partial class ImageViewContainer : UserControl
    {
        #region Constructor
        public ImageViewContainer()
        {
            InitializeComponent();
        }
        #endregion

        #region Event Handling
        private void OnToggleScrubList(object sender, RoutedEventArgs e)
        {
            // Collapsed rather than Hidden, so the list gives up its layout space while it is not
            // shown.
            ScrubList.Visibility = ScrubList.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }
        private void OnToggleThumb(object sender, RoutedEventArgs e)
        {
            // The viewer reports its own thumbnail state, so this handler keeps no flag of its
            // own.
            if (ImageControlViewer.IsThumbVisible)
            {
                ImageControlViewer.HideThumb();
            }
            else
            {
                ImageControlViewer.ShowThumb();
            }
        }
        private void OnMouseEnterItem(object sender, MouseEventArgs e)
        {
            // In contrast to mouse move, this is only invoked when the mouse actually enters the area.
            // So we have to adjust the scrubber item to the image items we have to 'sweep' through.
            if (sender == null) return;
            // Only a ContentPresenter holding an ImageItemModel can select an item; anything else
            // is ignored.
            var cp = sender as ContentPresenter;
            if (cp == null) return;

            var item = cp.Content as ImageItemModel;
            if (item == null) return;
            var imageViewModel = DataContext as ImageViewModel;
            if (imageViewModel == null) return;
            // Selection goes through the view model rather than the list, so every view bound to
            // SelectedItem follows the hover.
            imageViewModel.SelectedItem = item;
        }
        private void OnToggleToolbar(object sender, RoutedEventArgs e)
        {
            // Same collapse toggle as the scrub list, applied to the toolbar.
            MainToolbar.Visibility = MainToolbar.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }
        private void OnZoomFit(object sender, RoutedEventArgs e)
        {
            // The four zoom handlers each call one viewer method and keep no zoom state here.
            ImageControlViewer.FitContent();
        }
        private void OnZoomFull(object sender, RoutedEventArgs e)
        {
            ImageControlViewer.UnityZoom();
        }
        private void OnZoomIn(object sender, RoutedEventArgs e)
        {
            ImageControlViewer.ZoomIn();
        }
        private void OnZoomOut(object sender, RoutedEventArgs e)
        {
            ImageControlViewer.ZoomOut();
        }
        #endregion
    }
}
