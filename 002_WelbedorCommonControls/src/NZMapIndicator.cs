/*
 * Shows a New Zealand map image, or a wider Tasman image, and keeps the markers in its Markers
 * collection placed over it by latitude and longitude. The active corner extents, together with
 * the measured MapSize and MapOffset, define the projection: every placement builds a
 * MercatorHelper from them and passes it to each marker's UpdateMarkerXY. Changes to Markers
 * rebuild the grid's marker children, and Loaded does the same once the template grid exists. Size
 * changes recompute size and offset and move markers in place, and ShowTasmanArea swaps both image
 * and extents. Markers call back through UpdateMarker when their own LatLong or Size changes.
 */
namespace Welbedor.CommonControls
{
	using System;
	using System.Diagnostics;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Markup;
	using System.Collections.ObjectModel;
	using System.Collections.Specialized;
	using System.Linq;
	using System.Collections.Generic;
	using System.Windows.Media.Effects;
	using System.Windows.Media.Imaging;
	
	/// <summary>
	/// Displays a map of NZ (plus optional Tasman area) onto which can be mapped multiple markers (defined by LatLong) using the Markers collection.
	/// </summary>
	[ContentProperty("Markers")]
	[TemplatePart(Name = "PART_Grid",  Type = typeof(Grid))]
	[TemplatePart(Name = "PART_Map",   Type = typeof(Image))]
	public class NZMapIndicator : Control, IMapBackground
	{
		//The map size and offset are calculated in "OnControlSizeChanged" when the size of the control changes.
		//We need to store these so that when new Markers are added we can update their positions correctly.
		internal Size MapSize { get; set; }
		internal Point MapOffset { get; set; }

		//The lat long extents of the map image - these vary depending on the ShowTasmanArea flag
		internal LatLong NZMapTopLeftLatLong = new LatLong(-33.815666, 166.113281);
		internal LatLong NZMapBottomRightLatLong = new LatLong(-47.59135, 179.97803);
		/// <summary>
		/// The active extents every MercatorHelper and resolution call is built from;
		/// SetBackgroundMap switches them between the NZ and Tasman pairs.
		/// </summary>
		internal LatLong MapTopLeftLatLong;
		internal LatLong MapBottomRightLatLong;
		internal LatLong TasMapTopLeftLatLong = new LatLong(-10.9, 137.4);
		internal LatLong TasMapBottomRightLatLong = new LatLong(-56.4, 179.91);

		//Template elements
		private Grid _grid;
		private Image _map;
		
		//Collection of Markers - each instance sets its own collection in the constructor.
		//A CollectionChanged handler is added there so that we can insert new Markers when they are added.
		private static readonly DependencyPropertyKey MarkersPropertyKey = 
			DependencyProperty.RegisterReadOnly("Markers", typeof(ObservableCollection<IMapMarker>), typeof(NZMapIndicator), new FrameworkPropertyMetadata(new ObservableCollection<IMapMarker>()));
		
		//Markers DependencyProperty
		public static readonly DependencyProperty MarkersProperty = MarkersPropertyKey.DependencyProperty;

		//ShowTasmanArea DependencyProperty
		public static readonly DependencyProperty ShowTasmanAreaProperty =
			DependencyProperty.Register("ShowTasmanArea",
				typeof(bool),
				typeof(NZMapIndicator),
				new UIPropertyMetadata(false, OnShowTasmanAreaChanged));


		//Dependency property registration
		static NZMapIndicator()
		{
			//This OverrideMetadata call tells the system that this element wants to provide a style that is different than its base class.
			//This style is defined in themes\generic.xaml
			DefaultStyleKeyProperty.OverrideMetadata(typeof(NZMapIndicator), new FrameworkPropertyMetadata(typeof(NZMapIndicator)));
		}

		public NZMapIndicator()
		{
			// Starts on the NZ extents to match the ShowTasmanArea default of false, whose change
			// handler does not run for the default value.
			MapTopLeftLatLong = NZMapTopLeftLatLong;
			MapBottomRightLatLong = NZMapBottomRightLatLong;

			//Add a CollectionChanged handler to listen for Markers being added or removed
			var mc = new ObservableCollection<IMapMarker>();
			// The handler is wired to this instance's own collection, not the shared metadata
			// default, so additions to this map's Markers trigger ReinsertMarkers here.
			mc.CollectionChanged += OnMarkersChanged;
			SetValue(MarkersPropertyKey, mc);

			//Find some elements when the control is loaded
			this.Loaded += OnControlLoaded;
		}

		#region Event Handlers

		/// <summary>
		/// Markers added before the template is applied are skipped by the null grid check in
		/// ReinsertMarkers, so Loaded places them once the grid exists.
		/// </summary>
		private void OnControlLoaded(object sender, RoutedEventArgs e)
		{
			// need to relocate map markers on statup
			this.ReinsertMarkers();
		}

		//Handle moving and sizing the Map and all it's markers
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			//The map image
			_map = GetTemplateChild("PART_Map") as Image;
			// The as-casts leave a missing part as null; size handling, marker insertion and
			// background switching then return early instead of throwing.
			_grid = GetTemplateChild("PART_Grid") as Grid;

			//Apply the current ShowTasmanArea image and extents, and follow image size changes
			if (_map != null)
			{
				_map.SizeChanged += OnMapImageSizeChanged;
			}
			SetBackgroundMap();

			//Add a SizeChanged handler to move the map and all it's markers when the actual control changes size
			this.SizeChanged += OnControlSizeChanged;
		}

		//Move the map and all it's markers when the size changes
		private void OnControlSizeChanged(object sender, SizeChangedEventArgs e)
		{
			//OnMapSizeChanged
			if (_map == null || _grid == null)
			{
				// Without both parts there is no image size to measure, so MapSize and MapOffset
				// keep their previous values.
				return;
			}

			//Control size
			var newSize = e.NewSize;

			//Calculate the map size and offset
			MapSize = new Size(Math.Round(_map.ActualWidth), Math.Round(_map.ActualHeight));
			// The offset centres the image in the control: a control of 500 by 400 with a map of
			// 300 by 200 gives left 100 and top 100.
			var left = Math.Round((newSize.Width - MapSize.Width) / 2);
			var top = Math.Round((newSize.Height - MapSize.Height) / 2);
			MapOffset = new Point(left, top);

			//Update the position of any markers
			UpdateAllMarkerPositions();
		}

		//Recompute the map size and offset when the image itself changes size, e.g. after a background swap
		private void OnMapImageSizeChanged(object sender, SizeChangedEventArgs e)
		{
			MapSize = new Size(Math.Round(_map.ActualWidth), Math.Round(_map.ActualHeight));
			MapOffset = new Point(Math.Round((ActualWidth - MapSize.Width) / 2), Math.Round((ActualHeight - MapSize.Height) / 2));
			UpdateAllMarkerPositions();
		}
		#endregion Event Handlers


		#region Markers

		//The readonly Markers DependencyProperty
		public ObservableCollection<IMapMarker> Markers
		{
			get { return (ObservableCollection<IMapMarker>)GetValue(MarkersProperty); }
		}

		//Handle changes to the Markers collection e.g. inserting and/or re-inserting all markers into the map. 
		private void OnMarkersChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Any kind of change, whether add, remove, replace or reset, rebuilds every marker
			// child rather than applying just the difference.
			ReinsertMarkers();
		}


		#endregion Markers


		#region ShowTasmanArea

		//Is the Tasman Sea area shown on the map
		public bool ShowTasmanArea
		{
			get { return (bool)GetValue(ShowTasmanAreaProperty); }
			set { SetValue(ShowTasmanAreaProperty, value); }
		}

		//Whenever ShowTasmanArea changes, we need to update the map image.
		private static void OnShowTasmanAreaChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var map = d as NZMapIndicator;
			if (map == null)
			{
				return;
			}

			//This will set the background image AND the map extents depending on the value of ShowTasmanArea.
			map.SetBackgroundMap();
		}

		
		#endregion ShowTasmanArea


		/// <summary>
		/// Remove all markers and then re-insert them into the map.
		/// </summary>
		private void ReinsertMarkers()
		{
			if (_grid == null)
			{
				return;
			}

			//Remove all map markers
			var markers = _grid.Children.OfType<IMapMarker>().Cast<UIElement>().ToList();
			// The list is copied first so that removing children does not alter the collection
			// being enumerated; each marker is detached from this background so its own property
			// changes stop calling UpdateMarker.
			foreach (var marker in markers)
			{
				(marker as IMapMarker).SetMapBackground(null);
				_grid.Children.Remove(marker);
			}

			//Re-insert the markers (in case I changed the collection)
			//NOTE: Technically they're not reinserted - if a user sets them in the UI then they won't exist in the control view,
			//but there would be no point putting them into the UI if we created new instances here... they'd be invisble!
			//We can safely assume that new markers will be added via the collection and this method will be called in response to that change.
			var mercator = new MercatorHelper(MapBottomRightLatLong, MapTopLeftLatLong, MapSize);
			foreach (var marker in Markers)
			{
				var m = marker;
				// The background is attached before positioning, so from here on LatLong or Size
				// changes on the marker reposition it through UpdateMarker.
				m.SetMapBackground(this);
				m.UpdateMarkerXY(mercator, MapOffset, MapSize);
				// Only the markers in Markers are added back, so an element placed in the grid any
				// other way stays out after a rebuild.
				_grid.Children.Add(m.GetControl());
			}
		}

		/// <summary>
		/// Moves markers in place without touching the grid's children; used after a resize, when
		/// the set of markers is unchanged.
		/// </summary>
		private void UpdateAllMarkerPositions()
		{
			var mercator = new MercatorHelper(MapBottomRightLatLong, MapTopLeftLatLong, MapSize);
			foreach (var marker in Markers)
			{
				marker.UpdateMarkerXY(mercator, MapOffset, MapSize);
			}
		}

		//Set the background NZ image, optionally with the Tasman Sea included.
		private void SetBackgroundMap()
		{
			// Before the template supplies PART_Map, neither the image nor the extents change
			// here.
			if (_map == null)
			{
				return;
			}

			//Switch map size depending on Tasman area
			if (ShowTasmanArea)
			{
				//TAS/NZ plus Tasman plus some extra for the international date line and lat long limit
				MapTopLeftLatLong = TasMapTopLeftLatLong;
				MapBottomRightLatLong = TasMapBottomRightLatLong;
				// The pack URIs load the images from the CommonControls assembly's resources, so
				// that assembly must be referenced at run time.
				_map.Source = new BitmapImage(new Uri("pack://application:,,,/CommonControls;component/Images/TasMap1.png"));
			}
			else
			{
				//NZ plus some extra for the lat long limit
				MapTopLeftLatLong = NZMapTopLeftLatLong;
				MapBottomRightLatLong = NZMapBottomRightLatLong;
				_map.Source = new BitmapImage(new Uri("pack://application:,,,/CommonControls;component/Images/NZMapA.png"));
			}

			//Reposition markers against the new extents
			UpdateAllMarkerPositions();
		}

		//Update the position of the marker bsed on the current map size and offset
		public void UpdateMarker(IMapMarker marker)
		{
			// Uses the current extents and size, so a marker moved before the first size change is
			// placed against an empty MapSize.
			var mercator = new MercatorHelper(MapBottomRightLatLong, MapTopLeftLatLong, MapSize);
			marker.UpdateMarkerXY(mercator, MapOffset, MapSize);
		}

		public Size GetMapResolution()
		{
			// Derived from the current extents and the measured image size, so it changes both
			// with ShowTasmanArea and with resizing.
			var res = MercatorHelper.GetMapResKilometres(MapTopLeftLatLong, MapBottomRightLatLong, MapSize);
			return res;
		}

		public LatLong GetLatLongFromPoint(Point point)
		{
			//Strip off map offset
			var p1 = point;
			// Converts a control point to an image point: with offset (100,100), the point
			// (150,120) becomes (50,20) before the helper maps it to latitude and longitude.
			p1.Offset(MapOffset.X == 0 ? 0 : -MapOffset.X, MapOffset.Y == 0 ? 0 : -MapOffset.Y);
			var mercator = new MercatorHelper(MapBottomRightLatLong, MapTopLeftLatLong, MapSize);
			var ll = mercator.LatLongFromMapPoint(p1);
			return ll;
		}

		public LatLong GetTopRightLatLong()
		{
			// Combines the top edge's latitude with the right edge's longitude; with the NZ
			// extents this is (-33.815666, 179.97803).
			return new LatLong(MapTopLeftLatLong.Lat, MapBottomRightLatLong.Lon);
		}

		public LatLong GetBottomLeftLatLong()
		{
			// Combines the bottom edge's latitude with the left edge's longitude, the corner
			// opposite GetTopRightLatLong.
			return new LatLong(MapBottomRightLatLong.Lat, MapTopLeftLatLong.Lon);
		}
	}
}
