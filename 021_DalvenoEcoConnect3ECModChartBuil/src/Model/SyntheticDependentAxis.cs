/*
 * Maps values on a fixed 0 to 100 scale to vertical pixels on a PlotProxyCanvas, in proportion to
 * the canvas ActualHeight read on each call. The unit is stored only through SetAxisUnit, and
 * GetAxisUnit returns null until then.
 */
namespace Dalveno.EcoConnect3.ECModChartBuilder.Model
{
    using ChartViewer.Components.DependentAxis;
    using ECModChartBuilder.Components.Plot;
    using CommonElements.UnitOfMeasure.Unit;
    
    public class SyntheticDependentAxis : IDependentScaleConverter
    {
        private IUnit _unit;

        public SyntheticDependentAxis(PlotProxyCanvas plotCanvas)
        {
            this.ProxyCanvas = plotCanvas;
        }

        public BaseDependentAxisCtrl AxisProxyCtrl { get; set; }

        public PlotProxyCanvas ProxyCanvas { get; set; }

        public void SetAxisUnit(IUnit unit)
        {
            this._unit = unit;
        }

        public IUnit GetAxisUnit()
        {
            return _unit;
        }
        
        public double LowPadding
        {
            get
            {
                return 2;
            }
        }

        public double HighPadding
        {
            get
            {
                return 2;
            }
        }

        public double ScaleConverterMinimum
        {
            get
            {
                return 0;
            }
        }

        public double ScaleConverterMaximum
        {
            get
            {
                return 100;
            }
        }

        /// <summary>
        /// Pixels per unit are height / 100. With a 400-pixel canvas, value 50 gives 200 px. The
        /// padding values are not applied here.
        /// </summary>
        public double ValueToScreenOffset(double value)
        {
            var canvas = this.ProxyCanvas;

            var aup = canvas.ActualHeight / 100;
            return value * aup;
        }

        /// <summary>
        /// Inverse of ValueToScreenOffset: with 400 px, offset 200 gives 200 / 4 = 50.
        /// </summary>
        public double ScreenOffsetToValue(double screenOffset)
        {
            var canvas = this.ProxyCanvas;

            var aup = canvas.ActualHeight / 100;
            return screenOffset / aup;
        }
    }   // SyntheticDependentAxis
}
