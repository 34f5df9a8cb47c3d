/*
 * Holds an editable copy of one plot band's display settings for a property grid and pushes each
 * edit to the stored PlotBand definition and the live BandLayoutGrid preview. Prepare loads the
 * fields from Definition without side effects. After that, each setter stores its value, writes it
 * to Definition and Proxy when each is present, and raises PropertyChanged. The three height
 * setters share UpdateProxyHeight, which reads the current fields. Cleanup detaches both targets.
 */
using EcChartDefinition.Band;
using Dalveno.EcoConnect2.ECIdentityManager.Annotations;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Dalveno.EcoConnect3.ECModChartBuilder.Components;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace Dalveno.EcoConnect3.ECModChartBuilder.PropsPalette.ViewModel
{
    /// <summary>
    /// The grid shows the properties below in PropertyOrder sequence, not source order, so Height
    /// Weighting (4) appears before IsFixedHeight (5) and FixedHeight (6).
    /// </summary>
    [CategoryOrder("Display", 1)]
    [CategoryOrder("Plot", 2)]
    [CategoryOrder("Developer Settings", 3)]
    public class PlotBandPaletteModel : INotifyPropertyChanged, IEditorPropsPaletteModel
    {
        private Color _plotRegionBackground;
        private Color _borderBrush;
        private long _borderThickness;
        private long _weight;
        private bool _isFixedHeight;
        private bool _isSpacer;

        private long _fixedHeight;

        /// <summary>
        /// When null, setters skip persisting and InitialiseFromDefinition does nothing.
        /// </summary>
        public PlotBand? Definition { get; set; }

        /// <summary>
        /// When null, setters skip the visual update; otherwise UpdateProxyHeight expects
        /// PlotProxyBorder inside a Grid inside a BandLayoutGrid inside a Grid.
        /// </summary>
        public BandLayoutGrid? Proxy { get; set; }

        [Category("Settings")]
        [DisplayName("Background Colour")]
        [PropertyOrder(1)]
        public Color BackgroundColor
        {
            get => _plotRegionBackground;
            set
            {
                _plotRegionBackground = value;

                // Stored as #AARRGGBB with two uppercase hex digits per channel, alpha first;
                // opaque red (A 255, R 255, G 0, B 0) becomes #FFFF0000.
                if (Definition != null)
                    Definition.PlotRegionBackground = $"#{_plotRegionBackground.A:X2}{_plotRegionBackground.R:X2}{_plotRegionBackground.G:X2}{_plotRegionBackground.B:X2}";

                if(Proxy != null)
                    Proxy.PlotProxyGrid.Background = new SolidColorBrush(_plotRegionBackground);

                OnPropertyChanged(nameof(BackgroundColor));
            }
        }

        [Category("Settings")]
        [DisplayName("Border Colour")]
        [PropertyOrder(2)]
        public Color BorderColor
        {
            get => _borderBrush;
            set
            {
                _borderBrush = value;

                if (Definition != null)
                    Definition.BorderBrush = $"#{_borderBrush.A:X2}{_borderBrush.R:X2}{_borderBrush.G:X2}{_borderBrush.B:X2}";

                if (Proxy != null)
                    Proxy.PlotProxyBorder.BorderBrush = new SolidColorBrush(_borderBrush);


                OnPropertyChanged(nameof(BorderColor));
            }
        }

        [Category("Settings")]
        [DisplayName("Border Thickness")]
        [PropertyOrder(3)]
        public long BorderThickness
        {
            get => _borderThickness;
            set
            {
                _borderThickness = value;

                if (Definition != null)
                    Definition.BorderThickness = _borderThickness;

                // The long widens to a uniform Thickness, so all four border sides get the same
                // width.
                if (Proxy != null)
                    Proxy.PlotProxyBorder.BorderThickness = new Thickness(_borderThickness);

                OnPropertyChanged(nameof(BorderThickness));
            }
        }

        [Category("Settings")]
        [DisplayName("IsFixedHeight")]
        [PropertyOrder(5)]
        public bool IsFixedHeight
        {
            get => _isFixedHeight;
            set
            {
                _isFixedHeight = value;

                if (Definition != null)
                    Definition.IsFixedHeight = _isFixedHeight;

                // The height is recomputed from all the height fields, because switching fixed
                // height off must restore the star weighting.
                if (Proxy != null)
                    UpdateProxyHeight();

                OnPropertyChanged(nameof(IsFixedHeight));
            }
        }

        [Category("Settings")]
        [DisplayName("FixedHeight")]
        [PropertyOrder(6)]
        public long FixedHeight
        {
            get => _fixedHeight;
            set
            {
                _fixedHeight = value;

                if (Definition != null)
                    Definition.FixedHeight = _fixedHeight;

                if (Proxy != null)
                    UpdateProxyHeight();

                OnPropertyChanged(nameof(FixedHeight));
            }
        }

        /// <summary>
        /// Walks up from PlotProxyBorder to find the band row and reads its index from the
        /// BandLayoutGrid's Grid.Row attached value.
        /// </summary>
        void UpdateProxyHeight()
        {
            var plotGrid = Proxy!.PlotProxyBorder.Parent as Grid;

            var cGrid = plotGrid!.Parent as BandLayoutGrid;

            var bandGrid = cGrid!.Parent as Grid;

            int rowToAdjust = (int)cGrid.GetValue(Grid.RowProperty);

            // Fixed height overrides weighting: with IsFixedHeight true and FixedHeight 40, the
            // row is exactly 40 pixels whatever the weight.
            if (_isFixedHeight)
            {
                bandGrid!.RowDefinitions[rowToAdjust].Height = new GridLength(_fixedHeight, GridUnitType.Pixel);
                
                return;
            }

            // With weight 2 beside a sibling row of weight 1, this row gets two thirds of the
            // space left.
            bandGrid!.RowDefinitions[rowToAdjust].Height = new GridLength(_weight, GridUnitType.Star);
        }

        [Category("Settings")]
        [DisplayName("Height Weighting")]
        [PropertyOrder(4)]
        public long HeightWeighting
        {
            get => _weight;
            set
            {
                // The field is set before UpdateProxyHeight runs, because that method reads
                // _weight, not the incoming value.
                _weight = value;

                if (Definition != null)
                    Definition.Weight = _weight;

                if (Proxy != null)
                    UpdateProxyHeight();

                OnPropertyChanged(nameof(HeightWeighting));
            }
        }

        /// <summary>
        /// Bypasses the setters, so nothing is written back, the preview is untouched and no
        /// PropertyChanged is raised.
        /// </summary>
        public void InitialiseFromDefinition()
        {
            if (Definition == null)
                return;

            // Colours that do not decode to a Color fall back to AntiqueWhite.
            _plotRegionBackground = this.DecodeColour(Definition.PlotRegionBackground, Colors.AntiqueWhite);
            _borderBrush = this.DecodeColour(Definition.BorderBrush, Colors.AntiqueWhite);
            
            _borderThickness = Definition.BorderThickness;
            _weight = Definition.Weight;
            _fixedHeight = Definition.FixedHeight;
            _isFixedHeight = Definition.IsFixedHeight;
        }


        private Brush BrushFromString(string input, Color defaultColor)
        {
            return new SolidColorBrush(DecodeColour(input, defaultColor));
        }

        private Color DecodeColour(string input, Color defaultColor)
        {
            Color result = defaultColor;
            
            //try decode what we have
            try
            {
                var theResult = ColorConverter.ConvertFromString(input);
                if (theResult is not null && theResult is Color castResult)
                {
                    result = (Color)castResult;
                }
            }
            catch (System.FormatException)
            {
                result = defaultColor;
            }
            return result;
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        /// <summary>
        /// Assign Definition first, or the fields keep their earlier values.
        /// </summary>
        public void Prepare()
        {
            this.InitialiseFromDefinition();
        }

        /// <summary>
        /// Later edits only update the fields and notify listeners.
        /// </summary>
        public void Cleanup()
        {
            Definition = null;
            Proxy = null;
        }
    }
}
