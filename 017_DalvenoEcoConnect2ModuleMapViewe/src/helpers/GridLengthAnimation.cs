/*
 * A WPF animation timeline that moves a GridLength from its From value to its To value. The two
 * values are dependency properties registered in the static constructor, and each tick computes a
 * pixel length from the clock's progress.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Dalveno.EcoConnect2.Module.MapViewer.helpers
{
    // Animation can break the actuall width / length of an object 
    internal class GridLengthAnimation : AnimationTimeline
    {
        static GridLengthAnimation()
        {
            FromProperty = DependencyProperty.Register("From", typeof(GridLength), typeof(GridLengthAnimation));
            ToProperty = DependencyProperty.Register("To", typeof(GridLength), typeof(GridLengthAnimation));
        }

        public override Type TargetPropertyType => typeof(GridLength);

        /// <summary>
        /// Freezable needs this factory method to create instances when it copies the timeline.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new GridLengthAnimation();
        }

        public GridLength From
        {
            get => (GridLength)GetValue(FromProperty);
            set => SetValue(FromProperty, value);
        }

        public GridLength To
        {
            get => (GridLength)GetValue(ToProperty);
            set => SetValue(ToProperty, value);
        }

        public static readonly DependencyProperty FromProperty;

        public static readonly DependencyProperty ToProperty;

        public override object GetCurrentValue(object defaultOriginValue, object defaultDestinationValue, AnimationClock animationClock)
        {
            // Only the numbers are read, so the result is in pixels even when From or To is a star
            // or auto length.
            double fromVal = ((GridLength)GetValue(FromProperty)).Value;
            double toVal = ((GridLength)GetValue(ToProperty)).Value;

            // Both branches give the same straight-line value. From 600, To 0, progress 0.25: (1 -
            // 0.25) * (600 - 0) + 0 = 450.
            if (fromVal > toVal)
                return new GridLength((1 - animationClock.CurrentProgress.Value) * (fromVal - toVal) + toVal, GridUnitType.Pixel);

            return new GridLength(animationClock.CurrentProgress.Value * (toVal - fromVal) + fromVal, GridUnitType.Pixel);
        }
    }
}
