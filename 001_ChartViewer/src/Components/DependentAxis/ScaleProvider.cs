using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Diagnostics.Tracing;

using CommonElements.UnitOfMeasure.Unit;

namespace ChartViewer.Components.DependentAxis
{
    public class ScaleProvider : IDependentScaleConverter
    {
        #region Private Data Members
        /// <summary>
        /// The axis that owns this scale converter
        /// </summary>
        private readonly NumericDependentAxisCtrl _owningAxis;
        #endregion Private Data Members

        #region Public Properties

        /// <summary>
        /// Maintain a list of major numeric ticks
        /// </summary>
        public List<MajorNumericTick> MajorTicks { get; } = new List<MajorNumericTick>();

        /// <summary>
        /// The specified minimum value
        /// </summary>
        public double Minimum { get; set; }

        /// <summary>
        /// The specified maximum value
        /// </summary>
        public double Maximum { get; set; }

        /// <summary>
        /// The minimum value for the current data
        /// </summary>
        public double? CurrentDataMinimum { get; set; }
        
        /// <summary>
        /// The maximum vlaue for the current data
        /// </summary>
        public double? CurrentDataMaximum { get; set; }

        /// <summary>
        /// Tick intervals
        /// </summary>
        public double MajorTickInterval { get; set; }

        /// <summary>
        /// Tick intervals
        /// </summary>
        public double MinorTickInterval { get; set; }

        /// <summary>
        /// Set to TRUE to allow the axis to automatically calulate minumum and max values
        /// </summary>
        public bool AutoSize { get; set; }

        /// <summary>
        /// Forces the work minimum to be DataMinimum when autosizing
        /// </summary>
        public bool FixedMinimum { get; set; }

        #endregion Public Properties

        #region Current (working) properties

        /// <summary>
        /// Tick intervals
        /// </summary>
        protected double CurrentMajorTickInterval { get; set; }

        /// <summary>
        /// Tick intervals
        /// </summary>
        protected double CurrentMinorTickInterval { get; set; }
        
        /// <summary>
        /// Current Minimum based on recalculation
        /// </summary>
        protected double CurrentMinimum { get; set; }

        /// <summary>
        /// Current Maximum based on recalculation
        /// </summary>
        protected double CurrentMaximum { get; set; }

        /// <summary>
        /// The amount of length allocated at the low end of the axis for padding
        /// </summary>
        public double CurrentLowPaddingPels { get; set; }

        /// <summary>
        /// The amount of length allocated at the high end of the axis for padding
        /// </summary>
        public double CurrentHighPaddingPels { get; set; }

        /// <summary>
        /// The total screen Length at the current size
        /// </summary>
        public double CurrentScreenLength { get; set; }

        /// <summary>
        /// The current height of the labels in pixels
        /// </summary>
        public double CurrentLabelHeight { get; set; }

        /// <summary>
        /// The format string to be applied to major ticks
        /// </summary>
        public string MajorTickFormat { get; set; }

        /// <summary>
        /// The format string to be applied to minor ticks
        /// </summary>
        public string MinorTickFormat { get; set; }

        #endregion Current (working) properties

        #region To Screen Conversion factors

        /// <summary>
        /// returns the length of the scale for ticks
        /// </summary>
        private double CurrentAvailableScreenLength
        {
            get
            {
                return this.CurrentScreenLength  - (this.CurrentHighPaddingPels + this.CurrentLowPaddingPels);
            }
        }
        /// <summary>
        /// The primary scale factor to convert from data value to screen offset
        /// </summary>
        private double ToScreenFactor { get; set; }

        #endregion To Screen Conversion factors

        #region Constructor

        public ScaleProvider(NumericDependentAxisCtrl axis)
        {
            _owningAxis = axis;
        }

        #endregion Constructor

        #region Public Methods
        /// <summary>
        /// Calculate offset based on value
        /// </summary>
        /// <param name="value">The value to be used to calculate the offset</param>
        /// <returns>The screen offset point</returns>
        public double ValueToScreenOffset(double value)
        {
            return (value - CurrentMinimum) * ToScreenFactor + CurrentLowPaddingPels;
        }

        /// <summary>
        /// Calculate a value based on screen offset
        /// </summary>
        /// <param name="screenOffset">The screen offset value to use in the calculation</param>
        /// <returns>the resultant value</returns>
        public double ScreenOffsetToValue(double screenOffset)
        {
            return (screenOffset - CurrentLowPaddingPels) / ToScreenFactor + CurrentMinimum;
        }

        /// <summary>
        /// Returns the minimum value in data units for this axis.
        /// This value will be the Datamax if 
        /// the axis is not in dynamic scale mode. 
        /// </summary>
        public double ScaleConverterMinimum
        {
            get { return CurrentMinimum; }
        }

        /// <summary>
        /// Returns the maximum value in data units for this axis.  This 
        /// value will only be used by the PlotArea Margin VM if
        /// the axis is not in dynamic scale mode.
        /// </summary>
        public double ScaleConverterMaximum
        {
            get { return CurrentMaximum; }
        }

        /// <summary>
        /// Returns the size of pad, if any, at the low end of the axis in screen coordinates
        /// </summary>
        public double LowPadding
        {
            get { return CurrentLowPaddingPels; }
        }
        /// <summary>
        /// Returns the size of pad, if any, at the high end of the axis in screen coordinates
        /// </summary>
        public double HighPadding
        {
            get { return CurrentHighPaddingPels; }
        }

        /// <summary>
        /// Returns the Unit of Measure for the axis
        /// </summary>
        /// <returns></returns>
        public IUnit GetAxisUnit()
        {
            return _owningAxis.UnitOfMeasure;
        }
        #endregion

        #region Tick Recalculation Members
        /// <summary>
        /// Recaclulate all ticks based on AutoScale flag
        /// </summary>
        public void RecalculateTicks()
        {
            // one check to ensure we are calulating based on desired length
            if (AutoSize)
            {
                ReacalcAuto();
            }
            else
            {
                RecalcFixed();
            }
            // finally, convert from data to screen location for later binding
            // (used in drawing, placement, etc.)
            SetTickScreenLocations();
        }

        /// <summary>
        /// Recaclulate ticks in auto mode
        /// </summary>
        private void ReacalcAuto()
        {
            CalculateAutoWorkingParams();
            AdjustTicksForAvailableSpace();
            GenerateTicks();
        }

        /// <summary>
        /// Calculate the working parameters used in a return to dynamic in auto mode
        /// </summary>
        private void CalculateAutoWorkingParams()
        {
            // Special case - using auto fmt with dynamic scale min
            if (FixedMinimum && CurrentDataMinimum != null)
            {
                // Use currentdata min and go with auto ranging
                var workingRange = Math.Abs(CurrentDataMinimum.Value) > 100 ? 0.01 : 0.1;
                var working = CurrentDataMinimum.Value - (Math.Abs(CurrentDataMinimum.Value) * workingRange);
                CurrentMinimum = Math.Abs(working) > 1 ? Math.Floor(working) : Math.Floor(working * 10) / 10;
            }
            else
            {
                CurrentMinimum = Minimum;
            }
            CurrentMaximum = ResolveDynamicScaleExtent(CurrentDataMaximum);
        }
        
        /// <summary>
        /// Alter tick spacing if the tick spacing is too close to be readable in the current space
        /// </summary>
        private void AdjustTicksForAvailableSpace()
        {
            var maxTicks = (int)CurrentAvailableScreenLength / (int)CurrentLabelHeight; // ensures minimum space for a label)

            // First adjustment. This does nothing if the data is already well spaced
            CurrentMinorTickInterval = 0;
            if ((CurrentMaximum - CurrentMinimum) / CurrentMajorTickInterval > maxTicks)
            {// we have too many ticks to efficiently fit in the available pane space
                CurrentMajorTickInterval *= 2;
            }
            // continue to adjust if necessary
            if ((CurrentMaximum - CurrentMinimum) / CurrentMajorTickInterval > maxTicks)
            {
                CurrentMajorTickInterval /= 2;
                CurrentMajorTickInterval *= 5;
            }
        }

        /// <summary>
        /// Resolves the working minimum (or max) if the axis is auto sized
        /// in this case the minimum will be held constant if it is defined
        /// </summary>
        /// <param name="valRange">The range to be used to calculate the minimum (or max) value</param>
        /// <returns></returns>
        public double ResolveDynamicScaleExtent(double? valRange)
        {
            if (valRange is null || valRange.Value.Equals(CurrentMinimum))
            {
                CurrentMajorTickInterval = MajorTickInterval;
                CurrentMinorTickInterval = MinorTickInterval;
                return Maximum;
            }

            var workingRange = Math.Abs(valRange.Value) > 100 ? 0.01 : 0.1;
            var working = valRange.Value + (Math.Abs(valRange.Value) * workingRange);
            var result = Math.Abs(working) > 1 ? Math.Ceiling(working) : Math.Ceiling(working * 10) / 10;

            // now that we have a working value, recalculate tick spacing       
            var gap = result - CurrentMinimum; // gap in scalar range units
            CurrentMinorTickInterval = 0; // reset to zero since we are autoranging
            CurrentMajorTickInterval = gap / 10;

            return result;
        }

        /// <summary>
        /// recalculate the logical value for ticks based on non-auto mode scaling
        /// </summary>
        private void RecalcFixed()
        {
            CurrentMajorTickInterval = MajorTickInterval;
            CurrentMinorTickInterval = MinorTickInterval;
            CurrentMinimum = Minimum;
            CurrentMaximum = Maximum;
            GenerateTicks();
        }

        /// <summary>
        /// Generate Tick Values
        /// </summary>
        private void GenerateTicks()
        {
            MajorTicks.Clear();
            var offset = CurrentMinimum;
            var majorTick = new MajorNumericTick() { Value = offset };
            majorTick.FormatLabel(MajorTickFormat);
            majorTick.Extent = CurrentMajorTickInterval;
            majorTick.GenerateMinorTicks(CurrentMaximum, CurrentMinorTickInterval, MinorTickFormat);
            MajorTicks.Add(majorTick);
            if (CurrentMajorTickInterval <= 0)
            {
                return; // Covers the special case where major tick interval hasn't been calculated yet, otherwise we will just reprocess the same tick endlessly
            }
            do
            { // we can't do a for loop because we don't strictly know iteration count on auto (since we don't 'know' max). use a do loop, and check logic at end.
                offset += CurrentMajorTickInterval;
                if (offset > CurrentMaximum)
                {
                    offset = CurrentMaximum; // ensure we don't exceed end of scale during generation
                }
                majorTick = new MajorNumericTick() { Value = offset };
                majorTick.FormatLabel(MajorTickFormat);
                majorTick.Extent = CurrentMajorTickInterval;
                majorTick.GenerateMinorTicks(CurrentMaximum, CurrentMinorTickInterval, MinorTickFormat);
                MajorTicks.Add(majorTick);

            } while (offset < CurrentMaximum);
        }

        /// <summary>
        /// SetY screen values for all ticks and tick labels
        /// </summary>
        private void SetTickScreenLocations()
        {
            ToScreenFactor = this.CurrentAvailableScreenLength / (CurrentMaximum - CurrentMinimum);
            foreach (var majorTick in MajorTicks)
            {
                majorTick.CurrentScreenOffset = ValueToScreenOffset(majorTick.Value);
                foreach (var minorTick in majorTick.MinorTicks)
                {
                    minorTick.CurrentScreenOffset = ValueToScreenOffset(minorTick.Value);
                }
            }
        }
        #endregion Tick Recalculation Members
    }
}
