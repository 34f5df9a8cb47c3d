/*
 * Draws a circle over a map around a latitude/longitude centre with a radius in kilometres, and
 * moves that centre to wherever the user clicks. The map background set through SetMapBackground
 * is the only link to the map: property changes, the Loaded event and clicks all go back to it
 * through UpdateMarker or GetLatLongFromPoint. UpdateMarkerXY is where the template parts fetched
 * in OnApplyTemplate are sized and placed in pixels, so the template must be applied before any
 * layout can happen.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Welbedor.CommonControls {

    /// <summary>
    /// The template is expected to supply these named parts with these types; OnApplyTemplate
    /// fetches them with a cast that yields null on a wrong type.
    /// </summary>
    [TemplatePart(Name = "PART_WindowRect", Type = typeof(EllipseGeometry))]
    [TemplatePart(Name = "PART_Container", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_Label", Type = typeof(TextBlock))]
    [TemplatePart(Name = "PART_WindowFrame", Type = typeof(Ellipse))]
    [TemplatePart(Name = "PART_OuterRect", Type = typeof(RectangleGeometry))]
    public class MapRadiusMarker : Control, IMapMarker {
        protected Grid _grid;
        protected RectangleGeometry _outerGeometry;
        protected EllipseGeometry _innerGeometry;
        protected Ellipse _windowFrame;
        protected TextBlock _label;
        /// <summary>
        /// Set only by SetMapBackground. While null, property changes and Loaded return early, but
        /// a click uses it directly, so a background must be set before the marker is clicked.
        /// </summary>
        private IMapBackground _background;
        /// <summary>
        /// Set on a left press so the button-up handler releases capture only after a press it saw.
        /// </summary>
        private bool _isMouseCaptured;

        public static readonly DependencyProperty CenterLatLongProperty;

        public static readonly DependencyProperty RadiusKmProperty;

        public static readonly DependencyProperty IsFlashingProperty;

        public static readonly DependencyProperty OnColorProperty;

        public static readonly DependencyProperty OffColorProperty;

        static MapRadiusMarker() {
            // CenterLatLong and RadiusKm share OnLatLongChanged, so changing either one asks the
            // background to lay the marker out again.
            CenterLatLongProperty = 
                DependencyProperty.Register
                  ("CenterLatLong", typeof(LatLong),typeof(MapRadiusMarker),
                    new PropertyMetadata(new LatLong(0,0),OnLatLongChanged));

            // The default is cast to double because a dependency property's default must match its
            // registered type exactly; a plain int 0 would fail at registration.
            RadiusKmProperty =
              DependencyProperty.Register
                    ("RadiusKm", typeof(double), typeof(MapRadiusMarker),
                        new PropertyMetadata((double)0,OnLatLongChanged));

            // IsFlashing, OnColor and OffColor have no change callback, so setting them never
            // triggers UpdateMarker.
            IsFlashingProperty =
                DependencyProperty.Register
                 ("IsFlashing",typeof(bool),typeof(MapRadiusMarker),
                    new PropertyMetadata(false));


            OnColorProperty =
                DependencyProperty.Register
                 ("OnColor",typeof(Brush),typeof(MapRadiusMarker),
                    new UIPropertyMetadata(Brushes.OrangeRed));

            OffColorProperty =
                DependencyProperty.Register
                    ("OffColor",typeof(Brush),typeof(MapRadiusMarker),
                        new UIPropertyMetadata(Brushes.LightSkyBlue));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(MapRadiusMarker),
                    new FrameworkPropertyMetadata(typeof(MapRadiusMarker)));
        }

        public MapRadiusMarker()
        {
            Loaded += OnLoaded;
        }

        /// <summary>
        /// Property changes can arrive before the template exists, when UpdateMarkerXY returns
        /// early, so loading asks the background to lay the marker out once more.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_background == null)
            {
                return;
            }

            //invalidate the x and y so the marker will re-arrange itself on loaded
            _background.UpdateMarker(this);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _grid = GetTemplateChild("PART_Container") as Grid;
            _outerGeometry = GetTemplateChild("PART_OuterRect") as RectangleGeometry;
            _innerGeometry = GetTemplateChild("PART_WindowRect") as EllipseGeometry;
            _windowFrame = GetTemplateChild("PART_WindowFrame") as Ellipse;
            _label = GetTemplateChild("PART_Label") as TextBlock;

            // The template must provide PART_Container as a Grid, since the handlers are attached
            // without a null check.
            _grid.PreviewMouseLeftButtonDown += ContainerOnPreviewMouseLeftButtonDown;
            _grid.PreviewMouseLeftButtonUp += ContainerOnPreviewMouseLeftButtonUp;
            _grid.PreviewMouseMove += ContainerOnPreviewMouseMove;
       }

        private void ContainerOnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Capturing on the grid keeps the button-up event coming to it even if the pointer
            // leaves before release.
            _grid.CaptureMouse();
            _isMouseCaptured = true;

            // The click position, relative to the marker, is turned into a latitude/longitude by
            // the background; assigning CenterLatLong then fires OnLatLongChanged, which
            // re-centres the circle on the clicked spot.
            Point mapPoint = e.GetPosition(this);
            _background.GetMapResolution();
            LatLong latLong = _background.GetLatLongFromPoint(mapPoint);
            this.CenterLatLong = latLong;

            // Marking the preview event handled stops the press from reaching elements inside the
            // container.
            e.Handled = true;
       }

        private void ContainerOnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!_isMouseCaptured)
            {
                return;
            }

             _grid.ReleaseMouseCapture();

         }

        private void ContainerOnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            MouseButton? mouseButton = e.GetMouseButton();
            if (!_isMouseCaptured)
            {
                return;
            }

            if (mouseButton.HasValue)
            {
                var button = mouseButton.Value;
            }

            }

        public LatLong CenterLatLong {
            get { return (LatLong) GetValue(CenterLatLongProperty);  }
            set { SetValue(CenterLatLongProperty,value);}
        }

        public double RadiusKm {
            get { return (double)GetValue(RadiusKmProperty); }
            set { SetValue(RadiusKmProperty, value); }
        }

        public bool IsFlashing {
            get { return (bool) GetValue(IsFlashingProperty); }
            set { SetValue(IsFlashingProperty,value);}
        }

        public Brush OnColor {
            get { return (Brush) GetValue(OnColorProperty); }
            set { SetValue(OnColorProperty,value); }
        }

        public Brush OffColor {
            get { return (Brush) GetValue(OffColorProperty); }
            set { SetValue(OffColorProperty,value);}
        }

        private static void OnLatLongChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            
            var og = d as MapRadiusMarker;
            if (og == null || og._background == null)
            {
                return;
            }

            og._background.UpdateMarker(og);
        }


        private static void OnSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var og = d as MapRadiusMarker;
            if (og == null || og._background == null)
            {
                return;
            }

            og._background.UpdateMarker(og);
        }


      
        /// <summary>
        /// The pixel radius reduces to RadiusKm divided by kilometres per pixel: a map 800 px wide
        /// at 10 km per pixel spans 8000 km, so a 100 km radius becomes 800 × 100 / 8000 = 10 px.
        /// </summary>
        public void UpdateMarkerXY(IMapHelper mapHelper, Point mapOffset,Size mapSize)
        {
            if (_grid == null || _outerGeometry == null || _innerGeometry == null || _windowFrame == null)
                return;

            //1. find the centre of the actual map from the lat/long info provided     
            var cntr = mapHelper.LatLongToMapPoint(CenterLatLong);

            //2. find the resolution of the map on screen in Kilometres per pixel    
            var res = mapHelper.GetMapResKilometres(mapSize);
           
            //3. find the screen dimensions in kilometres
            double mapSizeKm = mapSize.Width * res.Width;

            //4. find out what percentage the radius is of the actual dimensions of the map
            //Ie. 100k radius of an 8000km map is 1.25% of the map, which needs to be scaled up to the 
            //actual display size
            var radius = mapSize.Width * (RadiusKm/ mapSizeKm);

            // The container covers the map area: sized to mapSize and shifted by mapOffset from
            // its layout origin.
            _grid.Height = mapSize.Height;
            _grid.Width = mapSize.Width;
            _grid.Margin = new Thickness(mapOffset.X,mapOffset.Y,0,0);

            //note this is 100% width and height it's clipped in the style
            var rect = new Rect(0, 0,mapSize.Width, mapSize.Height);
            // The outer rectangle spans the whole container while the ellipse gets the circle,
            // using the same centre and radius as the frame so they stay aligned.
            _outerGeometry.Rect = rect;
            // circle
            _innerGeometry.Center = cntr;
            _innerGeometry.RadiusX = radius;
            _innerGeometry.RadiusY = radius;
            //rect
            var wndwPoint = new Point(cntr.X - radius, cntr.Y - radius);
            _windowFrame.Height = radius * 2;
            _windowFrame.Width = radius * 2;
            _windowFrame.Margin = new Thickness(wndwPoint.X, wndwPoint.Y, 0, 0);
        }

        /// <summary>
        /// Only stores the reference; it does not itself trigger a layout.
        /// </summary>
        public void SetMapBackground(IMapBackground background) {
           
            _background = background;
        }

        public UIElement GetControl() {
            return this;
        }
    }

    internal static class MouseButtonHelper
    {
        /// <summary>
        /// Reports one button even when several are pressed, checking left, right, middle, X1, X2
        /// in that order, and returns null when none is pressed.
        /// </summary>
        public static MouseButton? GetMouseButton(this MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                return MouseButton.Left;
            if (e.RightButton == MouseButtonState.Pressed)
                return MouseButton.Right;
            if (e.MiddleButton == MouseButtonState.Pressed)
                return MouseButton.Middle;
            if (e.XButton1 == MouseButtonState.Pressed)
                return MouseButton.XButton1;
            if (e.XButton2 == MouseButtonState.Pressed)
                return MouseButton.XButton2;
            return null;
        }
    }


   
}
