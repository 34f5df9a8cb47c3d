/*
 * Code-behind for a view whose data context is the shared instance returned by
 * BulkDownloadViewModel.GetInstance.
 */
using System.Windows;
using System.Windows.Controls;

using Dalveno.EcoConnect3.ECModBulkDownload.ViewModel;


namespace Dalveno.EcoConnect3.ECModBulkDownload.View
{
	public partial class CompletedDownloads : UserControl
	{
		public CompletedDownloads()
		{
			InitializeComponent();
			
			this.DataContext = BulkDownloadViewModel.GetInstance();
		}
	}
}
