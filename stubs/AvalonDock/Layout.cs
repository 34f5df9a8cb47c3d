// Stand-in for AvalonDock's layout model (AvalonDock.Layout), as 005's workspace code and its
// LayoutInitializer use it: a root panel of nested panels and panes holding anchorables and documents.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace AvalonDock.Layout
{
    public enum AnchorSide
    {
        Left,
        Top,
        Right,
        Bottom
    }

    /// <summary>Anything that holds layout children (panels and panes).</summary>
    public interface ILayoutContainer
    {
    }

    /// <summary>What a LayoutPanel may hold: panes and nested panels.</summary>
    public interface ILayoutPanelElement
    {
    }

    public interface ILayoutUpdateStrategy
    {
        bool BeforeInsertAnchorable(LayoutRoot layout, LayoutAnchorable anchorableToShow, ILayoutContainer destinationContainer);
        void AfterInsertAnchorable(LayoutRoot layout, LayoutAnchorable anchorableShown);
        bool BeforeInsertDocument(LayoutRoot layout, LayoutDocument anchorableToShow, ILayoutContainer destinationContainer);
        void AfterInsertDocument(LayoutRoot layout, LayoutDocument anchorableShown);
    }

    public abstract class LayoutContent
    {
        /// <summary>The item (from the manager's sources) this pane shows.</summary>
        public object Content { get; set; }

        /// <summary>Identifies the pane in the layout XML.</summary>
        public string ContentId { get; set; }
    }

    public class LayoutAnchorable : LayoutContent
    {
    }

    public class LayoutDocument : LayoutContent
    {
    }

    public class LayoutAnchorablePane : ILayoutContainer, ILayoutPanelElement
    {
        public ObservableCollection<LayoutAnchorable> Children { get; } = new ObservableCollection<LayoutAnchorable>();

        public GridLength DockWidth { get; set; } = new GridLength(1, GridUnitType.Star);

        public GridLength DockHeight { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    public class LayoutDocumentPane : ILayoutContainer, ILayoutPanelElement
    {
        public ObservableCollection<LayoutDocument> Children { get; } = new ObservableCollection<LayoutDocument>();
    }

    public class LayoutPanel : ILayoutContainer, ILayoutPanelElement
    {
        public Orientation Orientation { get; set; }

        public ObservableCollection<ILayoutPanelElement> Children { get; } = new ObservableCollection<ILayoutPanelElement>();
    }

    public class LayoutRoot
    {
        public LayoutPanel RootPanel { get; set; }
    }
}
