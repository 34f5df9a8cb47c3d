/*
 * A templated WPF control that shows a Location as text labels and as a marker on an
 * NZMapIndicator. Setting Location, loading the control, or calling Refresh all run
 * RefreshControl. RefreshControl first clears the previous markers and labels, then picks point or
 * area rendering by the runtime type of Location. An area whose bounds pass a fixed
 * latitude/longitude test switches the map to ShowTasmanArea instead of drawing an area marker.
 * The map part comes from the template, so rendering needs OnApplyTemplate to have run first.
 */
using System.Windows;
using System.Windows.Controls;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Welbedor.CommonControls;
using LatLong = Welbedor.CommonControls.LatLong;

namespace Dalveno.EcoConnect3.ECCatalogueViewer.component;

/// <summary>
/// Both parts are looked up by name in OnApplyTemplate; a missing or wrongly typed part leaves its
/// field null.
/// </summary>
[TemplatePart(Name = "PART_Base", Type = typeof (FrameworkElement))]
[TemplatePart(Name = "PART_Map", Type = typeof (NZMapIndicator))]
public class LocationVisualiser : Control
{
    FrameworkElement _base;
    NZMapIndicator _map;
    /// <summary>
    /// The four text properties default to an empty string and are written only by the refresh and
    /// clear methods.
    /// </summary>
    internal static readonly DependencyProperty NameTextProperty;
    internal static readonly DependencyProperty StationTextProperty;
    internal static readonly DependencyProperty LatLongTextProperty;
    internal static readonly DependencyProperty LatLong2TextProperty;
    public static readonly DependencyProperty LocationProperty;

    internal string NameText
    {
        get { return (string) GetValue (NameTextProperty); }
        set { SetValue (NameTextProperty, value); }
    }

    internal string StationText
    {
        get { return (string) GetValue (StationTextProperty); }
        set { SetValue (StationTextProperty, value); }
    }

    internal string LatLongText
    {
        get { return (string) GetValue (LatLongTextProperty); }
        set { SetValue (LatLongTextProperty, value); }
    }

    internal string LatLong2Text
    {
        get { return (string) GetValue (LatLong2TextProperty); }
        set { SetValue (LatLong2TextProperty, value); }
    }

    static LocationVisualiser ()
    {
        NameTextProperty = DependencyProperty.Register ("NameText", typeof (string), typeof (LocationVisualiser), new UIPropertyMetadata (""));
        StationTextProperty = DependencyProperty.Register ("StationText", typeof (string), typeof (LocationVisualiser), new  UIPropertyMetadata (""));
        LatLongTextProperty = DependencyProperty.Register ("LatLongText", typeof (string), typeof (LocationVisualiser), new  UIPropertyMetadata (""));
        LatLong2TextProperty = DependencyProperty.Register ("LatLong2Text", typeof (string), typeof (LocationVisualiser), new UIPropertyMetadata (""));

        // The change callback makes every assignment of Location re-render the control.
        LocationProperty = DependencyProperty.Register ("Location", typeof (Location), typeof (LocationVisualiser), new UIPropertyMetadata (null, OnLocationChanged));

        // Makes WPF look up the theme style keyed by this type, which supplies the template parts.
        DefaultStyleKeyProperty.OverrideMetadata (typeof (LocationVisualiser), new FrameworkPropertyMetadata (typeof (LocationVisualiser)));
    }

    public LocationVisualiser ()
    {
        // Location can be set before the template is applied, while _map is still null, so the
        // control refreshes again on Loaded.
        Loaded += OnControlLoaded;
    }

    void OnControlLoaded (object sender, RoutedEventArgs e)
    {
        RefreshControl ();
    }

    public override void OnApplyTemplate ()
    {
        base.OnApplyTemplate ();
        _map = GetTemplateChild ("PART_Map") as NZMapIndicator;
        _base = GetTemplateChild ("PART_Base") as FrameworkElement;
    }

    public void Refresh ()
    {
        RefreshControl ();
    }

    void RefreshControl ()
    {
        ClearSettings ();
        
        // A null Location leaves the control in its cleared state. So does a Location that is
        // neither a point nor an area.
        if (Location == null)
            return;

        if (Location is PointLocation)
        {
            RefreshPointLocation ();
            return;
        }
        if (Location is AreaLocation)
        {
            RefreshAreaLocation ();
        }
    }

    private void RefreshAreaLocation()
    {
        AreaLocation area = Location as AreaLocation;
        // Without a map part, the method returns before any label is set, so the text stays empty
        // as well.
        if (area == null || _map == null) return;

        NameText = area.Name;
        // With no station ID, StationText keeps the empty value from ClearSettings.
        if (!string.IsNullOrEmpty (area.StationId))
            StationText = "Station ID: " + area.StationId;
        LatLongText = "TR: " + area.TopRightLatLong.Formatted;
        LatLong2Text = "BL: " + area.BottomLeftLatLong.Formatted;

        // The corners are copied into the control library's LatLong type, which the test and the
        // marker use.
        if (TestAreaForLargeScale(new LatLong(){Lat = area.TopRightLatLong.Lat, Lon = area.TopRightLatLong.Lon},
                               new LatLong(){Lat = area.BottomLeftLatLong.Lat, Lon = area.BottomLeftLatLong.Lon}))
        {
            // For a large-scale area, only the wider map region is shown and no area marker is
            // added.
            _map.ShowTasmanArea = true;
        }
        else
        {
            _map.ShowTasmanArea = false; 
            MapAreaMarker marker = new MapAreaMarker
            {
                BottomLeftLatLong = new LatLong(){Lat = area.BottomLeftLatLong.Lat, Lon = area.BottomLeftLatLong.Lon},
                TopRightLatLong = new LatLong(){Lat = area.TopRightLatLong.Lat, Lon = area.TopRightLatLong.Lon},
                Opacity = 0.7
            };
            _map.Markers.Add(marker);
        }
    }

    private void RefreshPointLocation()
    {
        PointLocation pointLoc = Location as PointLocation;
        if (pointLoc == null || _map == null) return;

        NameText = pointLoc.Name;
        if (!string.IsNullOrEmpty(pointLoc.StationId))
            StationText = "Station ID: " + pointLoc.StationId;
        // A null LatLong gives null text here, and the method then returns before adding a marker.
        LatLongText = pointLoc.LatLong?.Formatted;
        LatLong2Text = "";

        if (pointLoc.LatLong == null)
            return;

        MapMarker marker = new MapMarker
        {
            Size = 10,
            LatLong = new LatLong {Lat = pointLoc.LatLong.Lat, Lon = pointLoc.LatLong.Lon}

        };
        _map.Markers.Add(marker);
    }

    /// <summary>
    /// Runs before every render so that markers from the previous Location do not pile up on the
    /// map.
    /// </summary>
    void ClearSettings ()
    {
        if (_map != null)
        {
            _map.Markers.Clear();
            _map.ShowTasmanArea = false;
        }

        NameText = "";
        LatLongText = "";
        LatLong2Text = "";
        StationText = "";

    }

    public Location Location
    {
        get { return (Location) GetValue (LocationProperty); }
        set { SetValue (LocationProperty, value); }
    }

    private static void OnLocationChanged (object sender, DependencyPropertyChangedEventArgs e)
    {
        LocationVisualiser control = sender as LocationVisualiser;
        if (control == null)
            return;

        control.RefreshControl ();
    }

    /// <summary>
    /// Returns true when the bottom-left corner lies south of -51 or west of 163, or the top-right
    /// corner lies north of -31. The top-right longitude is never checked. The comparisons are
    /// strict, so a bound exactly at -51 counts as within range. Example: corners BL(-47, 166) and
    /// TR(-34, 178) give false, and an area marker is drawn; BL(-55, 166) gives true.
    /// </summary>
    public bool TestAreaForLargeScale(LatLong topRightLatLong,
        LatLong bottomLeftLatLong)
    {
        if (bottomLeftLatLong.Lat < -51 ||
            bottomLeftLatLong.Lon < 163 ||
            topRightLatLong.Lat > -31)
        {
            return true;
        }
        return false;
    }
}
