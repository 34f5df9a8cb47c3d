// Stand-in for the ESRI ArcGIS client Map control: holds its layers and extent and converts between
// screen and map coordinates over that extent; it draws no map (plain background only) and reports
// left clicks as MouseClick with the clicked map point.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using ESRI.ArcGIS.Client.Geometry;

[assembly: XmlnsDefinition("http://schemas.esri.com/arcgis/client/2009", "ESRI.ArcGIS.Client")]
[assembly: XmlnsDefinition("http://schemas.esri.com/arcgis/client/2009", "ESRI.ArcGIS.Client.Symbols")]

namespace ESRI.ArcGIS.Client
{
    public class ExtentEventArgs : EventArgs
    {
    }

    [ContentProperty(nameof(Layers))]
    public class Map : Control
    {
        private Envelope _extent = new Envelope(-180, -90, 180, 90);

        public class MouseEventArgs : EventArgs
        {
            public MouseEventArgs(MapPoint mapPoint)
            {
                MapPoint = mapPoint;
            }

            public MapPoint MapPoint { get; }
        }

        public event EventHandler<MouseEventArgs> MouseClick;

        public event EventHandler<ExtentEventArgs> ExtentChanged;

        public LayerCollection Layers { get; } = new LayerCollection();

        /// <summary>
        /// WrapAround is only stored here; MapToScreen and ScreenToMap ignore it, unlike the ArcGIS
        /// Map, which repeats the world horizontally when it is on.
        /// </summary>
        public bool WrapAround { get; set; }

        public Envelope Extent
        {
            get => _extent;
            set
            {
                _extent = value;
                ExtentChanged?.Invoke(this, new ExtentEventArgs());
            }
        }

        /// <summary>Map units per screen pixel across the extent.</summary>
        public double Resolution => (_extent.XMax - _extent.XMin) / Math.Max(ActualWidth, 1);

        /// <summary>How much one zoom step changes the resolution.</summary>
        public double ZoomFactor => 2.0;

        public void PanTo(Geometry.Geometry geometry)
        {
            if (geometry is MapPoint point)
                ZoomToResolution(Resolution, point);
        }

        public void ZoomToResolution(double resolution, MapPoint center)
        {
            var halfWidth = resolution * Math.Max(ActualWidth, 1) / 2;
            var halfHeight = resolution * Math.Max(ActualHeight, 1) / 2;
            Extent = new Envelope(center.X - halfWidth, center.Y - halfHeight, center.X + halfWidth, center.Y + halfHeight)
            {
                SpatialReference = _extent.SpatialReference
            };
        }

        public Point MapToScreen(MapPoint point)
        {
            return new Point((point.X - _extent.XMin) / (_extent.XMax - _extent.XMin) * ActualWidth,
                             (_extent.YMax - point.Y) / (_extent.YMax - _extent.YMin) * ActualHeight);
        }

        public MapPoint ScreenToMap(Point point)
        {
            return new MapPoint(_extent.XMin + point.X / Math.Max(ActualWidth, 1) * (_extent.XMax - _extent.XMin),
                                _extent.YMax - point.Y / Math.Max(ActualHeight, 1) * (_extent.YMax - _extent.YMin),
                                _extent.SpatialReference);
        }

        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            MouseClick?.Invoke(this, new MouseEventArgs(ScreenToMap(e.GetPosition(this))));
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Background ?? Brushes.Transparent, null, new Rect(RenderSize));
        }
    }
}
