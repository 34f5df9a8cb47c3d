/*
 * The page's component list: each component's container is bound both ways to the model's X, Y,
 * Width and Height as its own (local) bindings, so the move and resize thumbs, which set the
 * container's canvas position and size, update the model too.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Dalveno.EcoConnect3.ECModReportManager.View
{
    public class ReportItemsControl : ItemsControl
    {
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            if (element is not FrameworkElement container) return;
            container.SetBinding(Canvas.LeftProperty, new Binding("X") { Mode = BindingMode.TwoWay });
            container.SetBinding(Canvas.TopProperty, new Binding("Y") { Mode = BindingMode.TwoWay });
            container.SetBinding(WidthProperty, new Binding("Width") { Mode = BindingMode.TwoWay });
            container.SetBinding(HeightProperty, new Binding("Height") { Mode = BindingMode.TwoWay });
        }
    }
}
