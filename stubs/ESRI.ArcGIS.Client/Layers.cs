// Stand-in for the ESRI ArcGIS client layers, graphics and renderers the map views use. Layers hold
// their id, visibility and graphics; with no map service or renderer, feature and tiled layers stay
// empty and no graphic raises mouse events.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ESRI.ArcGIS.Client.Symbols;

namespace ESRI.ArcGIS.Client
{
    public static class ArcGISRuntime
    {
        /// <summary>There is no local runtime to start in the stand-in.</summary>
        public static void Initialize()
        {
        }
    }

    public abstract class Layer : DependencyObject
    {
        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(
            nameof(Visible), typeof(bool), typeof(Layer), new PropertyMetadata(true));

        public string ID { get; set; }

        public bool Visible
        {
            get => (bool)GetValue(VisibleProperty);
            set => SetValue(VisibleProperty, value);
        }
    }

    public class LayerCollection : ObservableCollection<Layer>
    {
        /// <summary>The layer with this ID, or null.</summary>
        public Layer this[string id] => this.FirstOrDefault(l => l.ID == id);
    }

    public interface IRenderer
    {
    }

    public class SimpleRenderer : IRenderer
    {
        public Symbol Symbol { get; set; }
    }

    public class Graphic : DependencyObject
    {
        public Geometry.Geometry Geometry { get; set; }

        public Symbol Symbol { get; set; }

        public IDictionary<string, object> Attributes { get; } = new Dictionary<string, object>();

        public bool Selected { get; set; }

        public FrameworkElement MapTip { get; set; }
    }

    public class GraphicCollection : ObservableCollection<Graphic>
    {
        public void AddRange(IEnumerable<Graphic> graphics)
        {
            foreach (var graphic in graphics)
                Add(graphic);
        }
    }

    public class GraphicMouseButtonEventArgs
    {
        private readonly MouseButtonEventArgs _mouse;

        public GraphicMouseButtonEventArgs(Graphic graphic, MouseButtonEventArgs mouse)
        {
            Graphic = graphic;
            _mouse = mouse;
        }

        public Graphic Graphic { get; }

        public Point GetPosition(UIElement relativeTo) => _mouse.GetPosition(relativeTo);
    }

    public class GraphicsLayer : Layer
    {
        public delegate void MouseButtonEventHandler(object sender, GraphicMouseButtonEventArgs e);

#pragma warning disable CS0067 // no renderer draws graphics, so none is clicked
        public event MouseButtonEventHandler MouseLeftButtonUp;

        public event MouseButtonEventHandler MouseRightButtonUp;
#pragma warning restore CS0067

        public GraphicCollection Graphics { get; } = new GraphicCollection();

        public IRenderer Renderer { get; set; }

        public void ClearSelection()
        {
            foreach (var graphic in Graphics)
                graphic.Selected = false;
        }
    }

    public class FeatureLayer : GraphicsLayer
    {
        /// <summary>Described by the layer's map service; null here, as there is none.</summary>
        public FeatureLayerInfo LayerInfo { get; }
    }

    public class FeatureLayerInfo
    {
        public List<Field> Fields { get; } = new List<Field>();
    }

    public class Field
    {
        public enum FieldType
        {
            String
        }

        public string FieldName { get; set; }

        public string Alias { get; set; }

        public FieldType Type { get; set; }

        public int Length { get; set; }

        public bool Editable { get; set; }
    }

    public abstract class TiledMapServiceLayer : Layer
    {
    }

    /// <summary>
    /// This stub has no Url and fetches no tiles; the ArcGIS layer draws tiles from the map service
    /// at its Url.
    /// </summary>
    public class ArcGISTiledMapServiceLayer : TiledMapServiceLayer
    {
    }
}
