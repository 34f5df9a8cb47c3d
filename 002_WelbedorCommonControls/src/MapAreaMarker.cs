/*
 * Draws a lat/long window on a map as two rectangle geometries and a frame, all sized in the map's
 * pixel space. The control reads its template parts once the template is applied. A background
 * supplied through SetMapBackground is asked to update the marker whenever the control loads or a
 * corner or Size changes. UpdateMarkerXY then clips the marker's corners to the background's
 * bounds. It converts them to pixels with the given IMapHelper and lays out the outer rectangle,
 * the window and the frame.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Welbedor.CommonControls
{
	[
      TemplatePart(Name = "PART_OuterRect", Type = typeof(RectangleGeometry)),
      TemplatePart(Name = "PART_WindowFrame", Type = typeof(Rectangle)),
      TemplatePart(Name = "PART_Container", Type = typeof(Grid)),
      TemplatePart(Name = "PART_WindowRect", Type = typeof(RectangleGeometry))
	]
	public class MapAreaMarker : Control, IMapMarker
  {
    /// <summary>
    /// The four template parts stay null until OnApplyTemplate runs, and UpdateMarkerXY does
    /// nothing while any of them is missing.
    /// </summary>
    protected Grid _grid;
    protected RectangleGeometry _outerGeometry;
    protected RectangleGeometry _innerGeometry;
    protected Rectangle _windowFrame;

    static MapAreaMarker()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof (MapAreaMarker),
			                                         new FrameworkPropertyMetadata(typeof (MapAreaMarker)));

		}

		public MapAreaMarker()
		{
			Loaded += OnLoaded;
		}

		/// <summary>
		/// Nothing happens until SetMapBackground has been called, so a marker with no background
		/// stays unpositioned.
		/// </summary>
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			if (_background == null)
      { return; }
			_background.UpdateMarker(this);
		}

		/// <summary>
		/// Each part is fetched with "as", so a template that lacks a part or uses a different type
		/// leaves that field null instead of throwing.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			_grid = GetTemplateChild("PART_Container") as Grid;
			_outerGeometry = GetTemplateChild("PART_OuterRect") as RectangleGeometry;
			_innerGeometry = GetTemplateChild("PART_WindowRect") as RectangleGeometry;
			_windowFrame = GetTemplateChild("PART_WindowFrame") as Rectangle;

		}

		#region Public Properties

		public static readonly DependencyProperty TopRightLatLongProperty = DependencyProperty.Register(
			"TopRightLatLong", typeof (LatLong), typeof (MapAreaMarker),
			new PropertyMetadata(new LatLong(0, 0), OnLatLongChanged));

		public LatLong TopRightLatLong
		{
			get { return (LatLong)GetValue(TopRightLatLongProperty); }
			set { SetValue(TopRightLatLongProperty, value); }
		}

		public static readonly DependencyProperty BottomLeftLatLongProperty = DependencyProperty.Register(
			"BottomLeftLatLong", typeof (LatLong), typeof (MapAreaMarker),
			new PropertyMetadata(new LatLong(0, 0), OnLatLongChanged));

		public LatLong BottomLeftLatLong
		{
			get { return (LatLong)GetValue(BottomLeftLatLongProperty); }
			set { SetValue(BottomLeftLatLongProperty, value); }
		}

		public static readonly DependencyProperty SizeProperty = DependencyProperty.Register(
			"Size", typeof (double), typeof (MapAreaMarker),
			new PropertyMetadata(0.0, OnSizeChanged));

		public double Size
		{
			get { return (double)GetValue(SizeProperty); }
			set { SetValue(SizeProperty, value); }
		}

		public static readonly DependencyProperty IsFlashingProperty = DependencyProperty.Register(
			"IsFlashing", typeof (bool), typeof (MapAreaMarker),
			new PropertyMetadata(false));

		public bool IsFlashing
		{
			get { return (bool)GetValue(IsFlashingProperty); }
			set { SetValue(IsFlashingProperty, value); }
		}

		public static readonly DependencyProperty OnColorProperty = DependencyProperty.Register(
			"OnColor", typeof (Brush), typeof (MapAreaMarker),
			new UIPropertyMetadata(Brushes.OrangeRed));

		public Brush OnColor
		{
			get { return (Brush)GetValue(OnColorProperty); }
			set { SetValue(OnColorProperty, value); }
		}

		public static readonly DependencyProperty OffColorProperty = DependencyProperty.Register(
			"OffColor", typeof (Brush), typeof (MapAreaMarker),
			new UIPropertyMetadata(Brushes.LightSkyBlue));

		public Brush OffColor
		{
			get { return (Brush)GetValue(OffColorProperty); }
			set { SetValue(OffColorProperty, value); }
		}
		#endregion

		#region Utility Methods

		/// <summary>
		/// Shared by both corner properties: any corner change asks the background to reposition
		/// the marker, but only once a background exists.
		/// </summary>
		static void OnLatLongChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var mapArea = d as MapAreaMarker;
			if (mapArea == null || mapArea._background == null)
      { return; }

			mapArea._background.UpdateMarker(mapArea);
		}

		/// <summary>
		/// Same behaviour as OnLatLongChanged, so setting Size also triggers a full reposition.
		/// </summary>
		static void OnSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var mapArea = d as MapAreaMarker;
			if (mapArea == null || mapArea._background == null)
      { return; }

			mapArea._background.UpdateMarker(mapArea);
		}
		#endregion

		#region IMapMarker Interface

		/// <summary>
		/// Must run after OnApplyTemplate and after SetMapBackground, because _background is
		/// dereferenced without a null check once the template parts are present.
		/// </summary>
		public void UpdateMarkerXY(IMapHelper mapHelper, Point mapOffset, Size mapSize)
		{
			if (_grid == null || _outerGeometry == null || _innerGeometry == null || _windowFrame == null)
			{ return; }

			// Despite their names, mapBRLatLong holds the map's top-right corner and mapTLLatLong
			// its bottom-left corner, while mapTLlatlong1 and mapBRLatLong1 become the clipped
			// marker top-right and bottom-left.
			var mapBRLatLong = _background.GetTopRightLatLong();
			var mapTLlatlong1 = new LatLong();
			var mapTLLatLong = _background.GetBottomLeftLatLong();
			var mapBRLatLong1 = new LatLong();

			// Latitudes are clipped to the map: the top is the lower of the two top latitudes and
			// the bottom is the higher of the two bottom latitudes.
			mapTLlatlong1.Lat = TopRightLatLong.Lat > mapBRLatLong.Lat ? mapBRLatLong.Lat : TopRightLatLong.Lat;
			mapBRLatLong1.Lat = BottomLeftLatLong.Lat < mapTLLatLong.Lat ? mapTLLatLong.Lat : BottomLeftLatLong.Lat;

			// A longitude strictly inside the map's range is kept. Otherwise the map's right edge
			// is taken when the marker value is at or beyond it, and the map's left edge when it
			// is below. For a map spanning 160..180, 150 becomes 160 and 185 becomes 180.
			if ((TopRightLatLong.Lon > mapTLLatLong.Lon) && (TopRightLatLong.Lon < mapBRLatLong.Lon))
				mapTLlatlong1.Lon = TopRightLatLong.Lon;
			else
			{
				mapTLlatlong1.Lon = TopRightLatLong.Lon >= mapBRLatLong.Lon
															? mapBRLatLong.Lon
															: mapTLLatLong.Lon;
			}

			// Mirror rule for the left edge: outside the map's open range, a value at or below the
			// map's left longitude becomes that left edge, and anything else becomes the right edge.
			if ((BottomLeftLatLong.Lon > mapTLLatLong.Lon) && (BottomLeftLatLong.Lon < mapBRLatLong.Lon))
				mapBRLatLong1.Lon = BottomLeftLatLong.Lon;
			else
			{
				mapBRLatLong1.Lon = BottomLeftLatLong.Lon <= mapTLLatLong.Lon
															? mapTLLatLong.Lon
															: mapBRLatLong.Lon;
			}
			var mapTLlatlong2 = mapHelper.LatLongToMapPoint(mapTLlatlong1);
			var mapBRLatLong2 = mapHelper.LatLongToMapPoint(mapBRLatLong1);

			// The container is sized to the map and shifted by mapOffset, so all geometry below is
			// in map pixels measured from the map's top-left.
			_grid.Height = mapSize.Height;
			_grid.Width = mapSize.Width;
			_grid.Margin = new Thickness(mapOffset.X, mapOffset.Y, 0, 0);
			_outerGeometry.Rect = new Rect(0, 0, mapSize.Width, mapSize.Height);

			// Width is right X minus left X, and height is bottom Y minus top Y because screen Y
			// grows downwards. Size rejects negative values, so a negative extent is taken as zero.
			var mapWindowSize = new Size(System.Math.Max(0, mapTLlatlong2.X - mapBRLatLong2.X),
			                             System.Math.Max(0, mapBRLatLong2.Y - mapTLlatlong2.Y));
			_innerGeometry.Rect = new Rect(mapBRLatLong2.X, mapTLlatlong2.Y, mapWindowSize.Width,
																		 mapWindowSize.Height);
			_windowFrame.Height = mapWindowSize.Height;
			_windowFrame.Width = mapWindowSize.Width;
			_windowFrame.Margin = new Thickness(mapBRLatLong2.X, mapTLlatlong2.Y, 0, 0);

		}

    private IMapBackground _background;
		public void SetMapBackground(IMapBackground background)
		{
			_background = background;
		}

		/// <summary>
		/// Exposes the control itself so a background can place it in its visual tree.
		/// </summary>
		public UIElement GetControl()
		{
			return this;
		}

		#endregion

	}


}
