using ChartViewer.Components.DependentAxis;
using CommonElements.UnitOfMeasure.Unit;

namespace ChartViewer.Components.Common
{
    /// <summary>
    /// The scale of an axis whose plots are not drawn against values (swatches, vectors): values
    /// 0 to 100 span the axis height.
    /// </summary>
    public class NonNumericScaleProvider : IDependentScaleConverter
    {
        private readonly BaseDependentAxisCtrl _owner;

        public NonNumericScaleProvider(BaseDependentAxisCtrl owner)
        {
            _owner = owner;
        }

        public double ScaleConverterMinimum => 0;
        public double ScaleConverterMaximum => 100;
        public double LowPadding => 0;
        public double HighPadding => 0;

        public double ValueToScreenOffset(double value)
        {
            return value / ScaleConverterMaximum * _owner.ActualHeight;
        }

        public double ScreenOffsetToValue(double screenOffset)
        {
            return _owner.ActualHeight <= 0 ? 0 : screenOffset / _owner.ActualHeight * ScaleConverterMaximum;
        }

        public IUnit GetAxisUnit()
        {
            return _owner.UnitOfMeasure;
        }
    }
}
