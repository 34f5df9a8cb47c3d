using System;
using System.Diagnostics.Contracts;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ChartViewer.Components.Common;
using ChartViewer.Components.PropertyPalette;
using CommonElements.UnitOfMeasure.Unit;

namespace ChartViewer.Components.DependentAxis
{
    public class VectorPlotDependentAxisCtrl : BaseDependentAxisCtrl
    {
        #region Private Data Members

        private readonly NonNumericScaleProvider _scaleProvider;

        /// <summary>
        /// Used in conjuction with the width of the axis to determin the actual plot area location, 
        /// this value affects the total width of the plot area.
        /// </summary>
        protected const double XCommonPadding = 5;

        protected const double TextGapLength = 3;

        #endregion Private Data Members

        #region Constructor

        public VectorPlotDependentAxisCtrl()
        {
            _scaleProvider = new NonNumericScaleProvider(this);
            //makes graph more crisp - better # of pixels drawn for sharper line
            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
            Width = DefaultAxisWidth;
            MouseLeftButtonUp += OnAxisClick;
        }
        #endregion Constructor

        #region Event Handlers
        private void OnAxisClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var newPage = new GeneralAxisPropsMainPage();
                newPage.InitialisePropertyPage(this);

                var dlg = new FirstFloor.ModernUI.Windows.Controls.ModernDialog()
                {
                    Title = @"Change Axis and Plots",
                    Content = newPage,
                    MaxHeight = 900,
                };
                dlg.Buttons = new[] { dlg.OkButton, dlg.CancelButton };
                dlg.ShowDialog();
                if (dlg.DialogResult != null)
                {
                    if (!dlg.DialogResult.Value)
                    {
                        newPage.Rollback();
                    }
                }
            }
            catch (Exception)
            {
                FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage("There was an error creating the property editor for this axis.",
                    "Unable to edit definition.", MessageBoxButton.OK);
            }
        }
        #endregion Event Handlers

        #region Private Methods
        protected override void EnableDataThinning(bool enableThinning)
        {
            // do nothing...thinning doesn't apply to the ticks
        }
        #endregion Private Methods

        #region Overridden methods

        /// <summary>
        /// Public access to the scale converter
        /// </summary>
        /// <returns></returns>
        public override IDependentScaleConverter GetScale()
        {
            return _scaleProvider;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Guard against a render attempt before the control is ready
            if (ActualHeight <= 0)
            {
                return;
            }
            RenderAxisLabel(drawingContext);
        }
        #endregion Overridden methods

        #region Tick/Label Rendering Methods

        private void RenderAxisLabel(DrawingContext dc)
        {
            // Reminder - x/actualWidth is the vertical axis in this scenario and y/actualHeight is obviously the horizontal...
            var text = Label;
            var typeface = new Typeface(LabelFontName, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);

            // Set up text to be drawn as required
            var labelText = new FormattedText(
                text,
                System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                FlowDirection.LeftToRight,
                typeface,
                FontSize,
                LabelBrush,
                VisualTreeHelper.GetDpi(this).PixelsPerDip);

            var unitsText = new FormattedText(UnitOfMeasure != null && AppendUnitsToLabel ? $"({UnitOfMeasure.Symbol})" : "",
                System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                FlowDirection.LeftToRight,
                typeface,
                FontSize,
                LabelBrush,
                VisualTreeHelper.GetDpi(this).PixelsPerDip);

            // prevent label from exceeding axis width, but subtract some space...
            labelText.MaxTextWidth = Math.Max(0, ActualWidth - 6);
            labelText.MaxTextHeight = Math.Max(1, ActualHeight - 1);

            unitsText.MaxTextWidth = Math.Max(0, ActualWidth - 6);
            unitsText.MaxTextHeight = Math.Max(1, ActualHeight - (1 + labelText.Height + 2));

            unitsText.TextAlignment = labelText.TextAlignment = (AxisAlignment == AxisAlignment.Left) ? TextAlignment.Right : TextAlignment.Left;

            // now stack the units label BELOW the label proper
            var totalHeight = unitsText.Height + TextGapLength + labelText.Height;
            var yLoc = ActualHeight / 2 - (totalHeight / 2); // put it on the center - this is the top


            // left or right gap is simpler if I don't bother with coordinate rotation...
            var aPoint = new Point(TextGapLength, yLoc);
            RenderOptions.SetEdgeMode(this, EdgeMode.Unspecified);
            dc.DrawText(labelText, aPoint);
            aPoint.Y += labelText.Height + 2;
            dc.DrawText(unitsText, aPoint);
            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
        }
        #endregion Tick/Label Rendering Methods

        internal string GetAxisLabel()
        {
            if (AppendUnitsToLabel)
            {
                return $"{Label} ({GetAxisUnitSymbol()})";
            }
            return Label;
        }

        private string GetAxisUnitSymbol()
        {
            return UnitOfMeasure == null ? "" : UnitOfMeasure.Symbol;
        }
    }
}
