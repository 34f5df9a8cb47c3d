/*
 * Code-behind for the home view, which lets the user pick a data product from an overlay product
 * browser and loads its live summary into the shared BulkDownloadViewModel. OnPickProduct
 * configures the browser and fades the selector grid in. OnProductSelected is subscribed to
 * ExecProduct only once that fade completes. A selection unsubscribes the handler, fades the grid
 * out, fetches the live summary from the catalogue service and sets SelectedProduct. _selectorOpen
 * tracks the overlay state, so an open request only proceeds when the overlay is closed and a
 * close request only when it is open.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.IO;

using Microsoft.Practices.ServiceLocation;

using Dalveno.EcoConnect2.CatalogueService.ViewModel;
using Dalveno.EcoConnect3.ECCatalogueViewer.viewer;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect2.ECCommonServices;
using Dalveno.EcoConnect2.ECCommonServices.Catalogue;

using Dalveno.EcoConnect3.ECModBulkDownload.ViewModel;

using WinForm = System.Windows.Forms;


namespace Dalveno.EcoConnect3.ECModBulkDownload.View
{
	/// <summary>
	/// Interaction logic for Home.xaml
	/// </summary>
	public partial class Home : UserControl
	{
		#region Private properties
		BulkDownloadViewModel _viewModel;
    	
    	/// <summary>
    	/// Set only when an open or close fade finishes, not when it starts.
    	/// </summary>
    	private bool _selectorOpen;
		#endregion
		
		
        #region Ctor & Setup
        public Home()
		{
			InitializeComponent();

			_viewModel = BulkDownloadViewModel.GetInstance();
			this.DataContext = _viewModel;
		}
		#endregion

        #region UI Events
		void OnPickProduct(object sender, RoutedEventArgs e)
		{
			ProductBrowserProperties vm = ProductBrowserProperties.GetProductBrowserProperties();
			
			vm.SetSelectDataProductMode();
			vm.ShowLaunch = false;
			vm.LimitToDataProduct = true;
			vm.ShowSelect = true;
			
			AnimateOpenSelector();
		}

		async void OnProductSelected(object sender, ExecProductEventArgs e)
		{
			// Unsubscribing first means one selection is handled once, even before the close fade
			// removes the handler.
			ProductBrowserProperties.GetProductBrowserProperties().ExecProduct -= OnProductSelected;

			LoadingPSProgBar.Visibility = Visibility.Visible;
			// Animate closed
			AnimateCloseSelector();

			// A null summary skips the fetch, so the view model is left unchanged.
			if (e.ProductSummary != null)
			{
				IProductCatalogueService catalogueSvc = ServiceLocator.Current.GetInstance<IProductCatalogueService>();
				if (catalogueSvc != null)
				{
					// Load live summary from service
					var summary = e.ProductSummary;
					try
					{
						// On failure the message is shown and SelectedProduct keeps its previous
						// value, and the progress bar is still hidden afterwards.
						summary = await catalogueSvc.GetLiveProductSummary(summary.ProductId);
						_viewModel.SelectedProduct = summary;
					}
					catch (Exception ex)
					{
						MessageBox.Show(ex.Message);
					}
				}
			}
			
			LoadingPSProgBar.Visibility = Visibility.Collapsed;
		}

		void ClickCloseSelector(object sender, RoutedEventArgs e)
		{
			// Animate closed
			ProductBrowserProperties.GetProductBrowserProperties().ExecProduct -= OnProductSelected;
			AnimateCloseSelector();
		}

		private void AnimateOpenSelector()
		{
			if (_selectorOpen)
				return;

			DoubleAnimation animation = new() { From = 0, To = 1, Duration = TimeSpan.FromMilliseconds(100) };
			animation.Completed += (o, args) =>
			{
				ProductSelectorGrid.Opacity = 1;
				var pbVm = ProductBrowserProperties.GetProductBrowserProperties();
				pbVm.ExecProduct += OnProductSelected;

				pbVm.SetSelectDataProductMode();
				
				_selectorOpen = true;
			};

			ProductSelectorGrid.Opacity = 0;
			ProductSelectorGrid.Visibility = Visibility.Visible;
			ProductSelectorGrid.BeginAnimation(OpacityProperty, animation);
		}

		private void AnimateCloseSelector()
		{
			if (!_selectorOpen)
				return;

			DoubleAnimation animation = new() { From = 1, To = 0, Duration = TimeSpan.FromMilliseconds(100) };
			animation.Completed += (o, args) =>
			{
				ProductSelectorGrid.Opacity = 0;
				ProductSelectorGrid.Visibility = Visibility.Collapsed;
				var pbVm = ProductBrowserProperties.GetProductBrowserProperties();
				pbVm.ExecProduct -= OnProductSelected;

				pbVm.SetSelectDataProductMode();
				
				_selectorOpen = false;
			};

			ProductSelectorGrid.BeginAnimation(OpacityProperty, animation);
		}

		// Last export directory
		static string _lastDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

		/// <summary>
		/// Shows a save dialog for a CSV export and returns null if the user cancels, otherwise the
		/// chosen path. The path's folder is stored in the static _lastDirectory, so later dialogs
		/// from any Home instance start there.
		/// </summary>
		private string PickFilename()
		{
			WinForm.SaveFileDialog saveDialog = new WinForm.SaveFileDialog();
			saveDialog.InitialDirectory = _lastDirectory;
			saveDialog.Filter = "CSV File|*.csv|All files|*.*";
			saveDialog.Title = "Name for file export";

			WinForm.DialogResult dr = saveDialog.ShowDialog();
			if (dr != WinForm.DialogResult.OK)
				return null;

			string filename = saveDialog.FileName;
			_lastDirectory = Path.GetDirectoryName(filename);

			return filename;
		}

		// Wire to 'Delete' menu item to remove a download config
		void MenuItemDelete_Click(object sender, RoutedEventArgs e)
		{
			// The list's selected item is cast to ProductSummary and passed to the view model for
			// removal.
			_viewModel.DeleteSelectedProduct((ProductSummary)ProductListBox.SelectedItem);
		}
		#endregion
	}
}
