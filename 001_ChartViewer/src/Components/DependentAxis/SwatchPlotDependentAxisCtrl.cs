using System;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ChartViewer.Components.Common;
using ChartViewer.Components.PropertyPalette;

namespace ChartViewer.Components.DependentAxis
{
    public class SwatchPlotDependentAxisCtrl : BaseDependentAxisCtrl
    {
        #region Private Data members

        private NonNumericScaleProvider _scaleProvider;

        protected const double TextGapLength = 3;

        /// <summary>
        /// Used in conjuction with the width of the axis to determin the actual plot area location, 
        /// this value affects the total width of the plot area.
        /// </summary>
        protected const double XCommonPadding = 5;
        #endregion Private Data Members

        #region Constructor

        public SwatchPlotDependentAxisCtrl()
        {
            //makes graph more crisp - better # of pixels drawn for sharper line
            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
            Width = DefaultAxisWidth;
            _scaleProvider = new NonNumericScaleProvider(this);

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
            catch (Exception )
            {
                FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage("There was an error creating the property editor for this axis.",
                    "Unable to edit definition.", MessageBoxButton.OK);
            }
        }
        

        #endregion Event Handlers

        #region Public Methods
        public override IDependentScaleConverter GetScale()
        {
            return _scaleProvider;
        }
        #endregion Public Methods

        #region Private Methods
        protected override void EnableDataThinning(bool enableThinning)
        {
           // do nothing...thinning doesn't apply to the ticks
        }
        #endregion Private Methods

        #region Overridden methods
        protected override void OnRender(DrawingContext drawingContext)
        {
            // Guard against a render attempt before the control is ready
            if (ActualHeight <= 1)
            {
                return;
            }

            RenderAxisLabel(drawingContext);
        }
        #endregion Overridden methods

        #region Tick/Label Rendering Methods

        private void RenderAxisLabel(DrawingContext dc)
        {
            var typeface = new Typeface(LabelFontName, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);

            // Set up text to be drawn as required
            var labelText = new FormattedText(
                GetAxisLabel(),
                CultureInfo.GetCultureInfo("en-us"),
                FlowDirection.LeftToRight,
                typeface,
                FontSize,
                LabelBrush,
                VisualTreeHelper.GetDpi(this).PixelsPerDip);

            // prevent label from exceeding axis width, but subtract some space...
            labelText.MaxTextWidth = Math.Max(0, ActualWidth - 6);
            labelText.MaxTextHeight = Math.Max(0, ActualHeight - 1);
            var yLoc = ActualHeight / 2 - (labelText.Height / 2);

            labelText.TextAlignment = TextAlignment.Left;

            if (AxisAlignment == AxisAlignment.Left)
            {// need to right align to 3 PELS from labeled surface
                labelText.TextAlignment = TextAlignment.Right;
            }

            // need about a 3 PEL gap before that vertical line

            var aPoint = new Point(TextGapLength, yLoc);
            RenderOptions.SetEdgeMode(this, EdgeMode.Unspecified);
            dc.DrawText(labelText, aPoint);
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
