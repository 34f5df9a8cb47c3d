/*
 * Shows the current image series of a product as a list, where merely hovering over an entry
 * selects it. The list's selection is mirrored onto each item's IsSelected flag, so the models and
 * the ListBox agree on one selected image.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DALVENO.EcoConnect2.Module.Image.Model2;
namespace DALVENO.EcoConnect2.Module.Image.component
{
    public partial class ImageScrubList : UserControl
    {
        #region Members
        private ImageProductModel _model;
        /// <summary>
        /// Setting the model rebinds the list to its CurrentImageSeries. The value must be
        /// non-null, since that series is read at once.
        /// </summary>
        public ImageProductModel Model
        {
            get
            {
                return _model;
            }
            set
            {
                _model = value;
                PART_List.ItemsSource = _model.CurrentImageSeries;
            }
        }
        #endregion

        #region Constructor
        public ImageScrubList()
        {
            InitializeComponent();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Exposes the inner ListBox so that code outside can reach its selection.
        /// </summary>
        public ListBox MainList
        {
            get { return PART_List; }
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Hover is handled only for a ContentPresenter whose content is an ImageItemModel; any
        /// other sender is ignored.
        /// </summary>
        private void OnMouseEnterItem(object sender,MouseEventArgs e)
        {
            var imp = GetItemFromPresenter(sender as DependencyObject);
            if(imp != null)
            {
                HandleHoverEnter(imp);
            }
        }

        private void HandleHoverEnter(ImageItemModel imp)
        {
            // Changing SelectedItem raises OnListSelectionChanged, which updates the IsSelected
            // flags.
            PART_List.SelectedItem = imp;
        }

        private ImageItemModel GetItemFromPresenter(DependencyObject child)
        {
            if(child == null) return null;
            var cp = child as ContentPresenter;
            if(cp == null) return null;
            // Yields null when the presenter's content is not an ImageItemModel.
            return cp.Content as ImageItemModel;
        }
        #endregion

        #region Event Handling

        /// <summary>
        /// Entries that are not ImageItemModel are skipped in both lists; added items become
        /// selected and removed ones deselected.
        /// </summary>
        private void OnListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems != null)
            {
                foreach (var t in e.AddedItems)
                {
                    if (t is ImageItemModel)
                    {
                        (t as ImageItemModel).IsSelected = true;
                    }
                }
            }
            if (e.RemovedItems != null)
            {
                foreach (var t in e.RemovedItems)
                {
                    if (t is ImageItemModel)
                    {
                        (t as ImageItemModel).IsSelected = false;
                    }
                }
            }
        }
        #endregion
    }
}
