/*
 * WPF axis control that takes all the finite space layout offers, uses its template's desired size
 * where a dimension is unbounded, and stores the arranged size.
 */
using System.Windows;
using System.Windows.Media;

namespace ChartViewer.Components.CommonTimeAxis
{
    public class CommonXAxis : CommonAxis
    {
        Size _arranged;

        static CommonXAxis()
        {
            // Makes a theme style keyed by CommonXAxis supply this control's template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CommonXAxis), new FrameworkPropertyMetadata(typeof(CommonXAxis)));
        }

        public CommonXAxis()
        {
            Background = Brushes.Plum;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            Size desired = base.MeasureOverride(constraint);

            // An unbounded dimension falls back to the desired size, e.g. a constraint of
            // (Infinity, 40) with desired (0, 20) yields (0, 40).
            return new Size(double.IsInfinity(constraint.Width) ? desired.Width : constraint.Width,
                            double.IsInfinity(constraint.Height) ? desired.Height : constraint.Height);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            base.ArrangeOverride(arrangeBounds);

            _arranged = arrangeBounds;

            return arrangeBounds;
        }

    }

}
