// Stand-in for the ESRI ArcGIS client toolkit's OverviewMap: a plain control bound to the main Map;
// it draws no overview, as the stand-in has no map renderer.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.esri.com/arcgis/client/2009", "ESRI.ArcGIS.Client.Toolkit")]

namespace ESRI.ArcGIS.Client.Toolkit
{
    public class OverviewMap : Control
    {
        public static readonly DependencyProperty MapProperty = DependencyProperty.Register(
            nameof(Map), typeof(Map), typeof(OverviewMap), new PropertyMetadata(null));

        public Map Map
        {
            get => (Map)GetValue(MapProperty);
            set => SetValue(MapProperty, value);
        }
    }
}
