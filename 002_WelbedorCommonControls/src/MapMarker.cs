/*
 * Draws one templated marker and keeps it placed on an IMapBackground by its LatLong. The map
 * calls SetMapBackground to attach it, then UpdateMarkerXY, which turns LatLong into a point
 * through the helper it is given, adds the map offset, centres the marker by half its Size and
 * applies the result as the left and top Margin. While the marker is attached, changes to LatLong
 * or Size call the background's UpdateMarker, which repeats that with the current extents.
 * IsHighlighted shows or hides the marker part through its opacity.
 */
namespace Welbedor.CommonControls
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using System.Windows.Media.Animation;
	using System.Windows.Media.Effects;

	[TemplatePart(Name = "PART_Shadow",   Type = typeof(DropShadowEffect))]
	[TemplatePart(Name = "PART_Marker",   Type = typeof(UIElement))]
	[TemplatePart(Name = "PART_Animation", Type = typeof(Storyboard))]
	public class MapMarker : Control, IMapMarker
	{
		/// <summary>
		/// These template parts are filled in OnApplyTemplate and stay null until a template
		/// supplying them is applied.
		/// </summary>
		protected UIElement _marker;
		protected DropShadowEffect _shadow;
		protected Storyboard _pulseStoryboard;

		/// <summary>
		/// Other state data for internal use
		/// </summary>
		private IMapBackground _background;

		#region DependencyProperties

		//LatLong dependency property
		public static readonly DependencyProperty LatLongProperty = DependencyProperty.Register
		(
			"LatLong",
			typeof(LatLong),
			typeof(MapMarker),
			new PropertyMetadata(new LatLong(-41.333, 174.817), OnLatLongChanged)
		);

		//Size dependency property
		public static readonly DependencyProperty SizeProperty = DependencyProperty.Register
		(
			"Size",
			typeof(double),
			typeof(MapMarker),
			new PropertyMetadata(0.0, OnSizeChanged)
		);

		//IsFlashing dependency property
		public static readonly DependencyProperty IsFlashingProperty = DependencyProperty.Register
		(
			"IsFlashing",
			typeof(bool),
			typeof(MapMarker),
			new PropertyMetadata(false)
		);

		//IsHighlighted dependency property
		public static readonly DependencyProperty IsHighlightedProperty = DependencyProperty.Register
		(
			"IsHighlighted",
			typeof(bool),
			typeof(MapMarker),
			new PropertyMetadata(true, OnIsHighlightedChanged)
		);

		//OnColor dependency property
		public static readonly DependencyProperty OnColorProperty = DependencyProperty.Register
		(
			"OnColor",
			typeof(Brush),
			typeof(MapMarker),
			new UIPropertyMetadata(Brushes.OrangeRed)
		);

		//OffColor dependency property
		public static readonly DependencyProperty OffColorProperty = DependencyProperty.Register
		(
			"OffColor",
			typeof(Brush),
			typeof(MapMarker),
			new UIPropertyMetadata(Brushes.LightSkyBlue)
		);
		#endregion DependencyProperties


		#region Dependency property registration
		static MapMarker()
		{
			//This OverrideMetadata call tells the system that this element wants to provide a style that is different than its base
			//class.
			//This style is defined in themes\generic.xaml
			DefaultStyleKeyProperty.OverrideMetadata(typeof(MapMarker), new FrameworkPropertyMetadata(typeof(MapMarker)));
		}

		public MapMarker()
		{
		}

		#endregion Dependeny property registration

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// A missing or wrongly typed part becomes null instead of throwing;
			// OnIsHighlightedChanged checks for that null before using the marker part.
			_marker = GetTemplateChild("PART_Marker") as UIElement;
			if (_marker != null && !IsHighlighted)
			{
				_marker.Opacity = 0;
			}
			_shadow = GetTemplateChild("PART_Shadow") as DropShadowEffect;
			_pulseStoryboard = GetTemplateChild("PART_Animation") as Storyboard;
		}

		#region Properties
		//LatLong DependencyProperty
		public LatLong LatLong
		{
			get { return (LatLong)GetValue(LatLongProperty); }
			set { SetValue(LatLongProperty, value); }
		}

		//Size DependencyProperty
		public double Size
		{
			// Size is used only for centring: with a helper point of (50,20), a map offset of
			// (100,100) and a Size of 10, UpdateMarkerXY sets a margin with left 145 and top 115.
			// At the default of 0, the marker's top-left corner sits on the point.
			get { return (double)GetValue(SizeProperty); }
			set { SetValue(SizeProperty, value); }
		}

		//IsFlashing DependencyProperty
		public bool IsFlashing
		{
			get { return (bool)GetValue(IsFlashingProperty); }
			set { SetValue(IsFlashingProperty, value); }
		}

		//IsHighlighted DependencyProperty
		public bool IsHighlighted
		{
			get { return (bool)GetValue(IsHighlightedProperty); }
			set { SetValue(IsHighlightedProperty, value); }
		}

		//OnColor DependencyProperty
		public Brush OnColor
		{
			get { return (Brush)GetValue(OnColorProperty); }
			set { SetValue(OnColorProperty, value); }
		}

		//OffColor DependencyProperty
		public Brush OffColor
		{
			get { return (Brush)GetValue(OffColorProperty); }
			set { SetValue(OffColorProperty, value); }
		}
		#endregion Properties


		#region DependencyProperty change handlers

		//Latitude or longitude changed, re-position the marker relative to it's parent background image.
		private static void OnLatLongChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Until a background is attached nothing moves; the marker is placed when the map next
			// reinserts or repositions its markers.
			var mm = d as MapMarker;
			if (mm == null || mm._background == null)
			{
				return;
			}

			//Update the marker position
			mm._background.UpdateMarker(mm);
		}

		//Size changed, re-position the marker
		private static void OnSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Size feeds the half-size centring offset, so a new size must redo the placement to
			// keep the LatLong at the marker's centre.
			var mm = d as MapMarker;
			if (mm == null || mm._background == null)
			{
				return;
			}

			//Update the marker position
			mm._background.UpdateMarker(mm);
		}

		//IsHighlightedProperty changed (show or hide the marker)
		private static void OnIsHighlightedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var mm = d as MapMarker;
			// Before the template is applied there is no marker part, so the new value is not
			// pushed to any element here.
			if (mm == null || mm._marker == null)
			{
				return;
			}

			// Opacity 0 keeps the marker in layout, so showing it again needs no re-placement.
			var newHighlighted = (bool)e.NewValue;

			//Hide or show the marker
			//Mostly the marker is inside a transparent control (ie not a grid) so we HAVE to use opacity... tried visibilgy/hidden, collapse/visible, different to no avail.
			mm._marker.Opacity = newHighlighted ? 1 : 0;
		}
		#endregion DependencyProperty change handlers


		/// <summary>
		/// Adjusts a marker to the X and Y coordinates of its LatLong, relative to the parent background image (NZMapIndicator)
		/// </summary>
		/// <param name="mapHelper">Converts the LatLong to a point on the map image.</param>
		/// <param name="mapOffset">The offset of the map image within the parent.</param>
		/// <param name="mapSize">The size of the map image.</param>
		public void UpdateMarkerXY(IMapHelper mapHelper, Point mapOffset, Size mapSize)
		{
			//Convert the LatLong to an XY point relative to the parent image
			var p = mapHelper.LatLongToMapPoint(this.LatLong);

			//Add the offset of the image within the background
			p.Offset(mapOffset.X, mapOffset.Y);

			//Position the marker so that the current LatLong variable is at the centre of the marker.
			p.Offset(-Size / 2, -Size / 2);

			//Position the marker by adjusting it's margin
			this.Margin = new Thickness(p.X, p.Y, 0, 0);
		}

		/// <summary>
		/// NZMapIndicator passes itself when inserting the marker and null when removing it, so
		/// this reference is set only while the marker is in its grid.
		/// </summary>
		public void SetMapBackground(IMapBackground background)
		{
			_background = background;
		}

		/// <summary>
		/// Gets the interface control, in this case the control itself, for use as the Content of a Grid or other parent UIElement.
		/// </summary>
		public UIElement GetControl()
		{
			// The map adds this returned element to its grid, so the Margin set in UpdateMarkerXY
			// is what positions it.
			return this;
		}

	}
}
