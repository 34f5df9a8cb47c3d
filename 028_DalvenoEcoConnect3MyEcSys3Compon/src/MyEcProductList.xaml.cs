/*
 * Turns a click on a ModernButton in the product list into a bubbling ViewProductInfo routed event
 * that carries the MyEcProduct stored in that button's Tag. ClickMoreInfo checks the sender and
 * the Tag, then RaiseViewProductInfoEvent wraps the product in the event arguments, and outside
 * code subscribes through the ViewProductInfo event wrapper.
 */
using System.Windows;
using System.Windows.Controls;
using Dalveno.EcoConnect.EcoConnectFoundation.Models;
using FirstFloor.ModernUI.Windows.Controls;

namespace Dalveno.EcoConnect3.MyEcSys3.Components;

public partial class MyEcProductList : UserControl
{

    public MyEcProductList()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Bubble routing sends the event up from this control through its ancestors, so a containing
    /// element can handle it without holding a reference to the list.
    /// </summary>
    public static readonly RoutedEvent ViewProductInfoEvent =
        EventManager.RegisterRoutedEvent(
            "ViewProductInfo",
            RoutingStrategy.Bubble,
            typeof(ViewProductInfoRoutedEventHandler),
            typeof(MyEcProductList));  
  

    public event ViewProductInfoRoutedEventHandler ViewProductInfo
    {
        add => AddHandler(ViewProductInfoEvent, value);
        remove => RemoveHandler(ViewProductInfoEvent, value);
    }

    internal void RaiseViewProductInfoEvent(MyEcProduct productSummary)
    {
        ViewProductInfoEventArgs eventArgs = new(productSummary);
        RaiseEvent(eventArgs);
    }

    private void ClickMoreInfo(object sender, RoutedEventArgs e)
    {
        // Clicks from anything other than a ModernButton whose Tag holds a MyEcProduct are
        // ignored, so the event always carries a product.
        if (sender is not ModernButton button)
        {
            return;
        }
        if (button.Tag is not MyEcProduct productSummary)
        {
            return;
        }
        RaiseViewProductInfoEvent(productSummary);
    }
}
