using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace ChartViewer.Components.CommonTimeAxis
{
    /// <summary>
    /// A Standard adorner class allows to draw following things on UI accross 
    /// controls.
    /// Drawing Image.
    /// Drawing Shape.
    /// Drawing visual.
    /// Drawing text.
    /// </summary>
    public class RangeThumbValueAdorner : Adorner
    {
        /// <summary>  
        /// Standard constructor for the adorner, call the base constructor  
        /// </summary>  
        /// <param name="adornedElement">Adorned element is the adorned of this adorner...that is, the UIElement to which this adorner is applied</param>  
        public RangeThumbValueAdorner(UIElement adornedElement)
          : base(adornedElement)
        {

        }


        /// <summary>  
        /// OnRender override is called by the framework whenever this adorner need to be drawn.  
        /// </summary>  
        /// <param name="drawingContext"></param>  
        protected override void OnRender(DrawingContext drawingContext)
        {
            if (base.AdornedElement is FrameworkElement adornedElement)
            {
                var renderArea = new Rect(0, 0, adornedElement.ActualWidth, adornedElement.ActualHeight);
                var brush = new SolidColorBrush(Colors.Red);
                var pen = new Pen(new SolidColorBrush(Colors.Red), 5);

                drawingContext.DrawText(
                    new FormattedText(
                        "This is adorner",
                        new System.Globalization.CultureInfo("en-US"),
                        FlowDirection.LeftToRight,
                        new Typeface("Arial"),
                        12,
                        brush, VisualTreeHelper.GetDpi(this).PixelsPerDip),
                    renderArea.TopRight);

                drawingContext.DrawEllipse(brush, pen, renderArea.TopLeft, 1, 1);
            }
        }
    }
}
