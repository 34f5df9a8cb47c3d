using Dalveno.EcoConnect.EcoConnectFoundation.Models;
using System.Windows;
using Dalveno.EcoConnect2.ECCommonProduct.Model;

namespace Dalveno.EcoConnect3.MyEcSys3.Components
{
    public delegate void ViewProductInfoRoutedEventHandler(object sender, ViewProductInfoEventArgs e);

    /// <summary>
    /// Handles event for ViewProductInfo event.
    /// </summary>
    public class ViewProductInfoEventArgs : RoutedEventArgs
    {
        public MyEcProduct ProductSummary { get; set; }

        /// <summary>
        /// Constructs a ViewProductInfoEventArgs given the MyEcProduct.
        /// </summary>
        /// <param name="productSummary"></param>
        public ViewProductInfoEventArgs(MyEcProduct productSummary) : base(MyEcProductList.ViewProductInfoEvent)
        {
            ProductSummary = productSummary;
        }
    }
}
