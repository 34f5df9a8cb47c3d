// Stand-in for AvalonDock's DockingManager: keeps a LayoutRoot in step with the DocumentsSource and
// AnchorablesSource items (placing new ones through the LayoutUpdateStrategy, else into the first
// pane of their kind) and shows the layout plainly: panels as grids, panes as tab controls.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using AvalonDock.Controls;
using AvalonDock.Layout;
using AvalonDock.Themes;

namespace AvalonDock
{
    /// <summary>
    /// Every source, selector or Layout change reruns Sync, which rebuilds all pane visuals from
    /// scratch. AvalonDock instead keeps its pane controls and lets the user drag, float, auto-hide
    /// and resize panes, none of which happens here.
    /// </summary>
    public class DockingManager : Control
    {
        public static readonly DependencyProperty DocumentsSourceProperty = DependencyProperty.Register(
            nameof(DocumentsSource), typeof(IEnumerable), typeof(DockingManager), new PropertyMetadata(null, OnSourceChanged));

        public static readonly DependencyProperty AnchorablesSourceProperty = DependencyProperty.Register(
            nameof(AnchorablesSource), typeof(IEnumerable), typeof(DockingManager), new PropertyMetadata(null, OnSourceChanged));

        public static readonly DependencyProperty ActiveContentProperty = DependencyProperty.Register(
            nameof(ActiveContent), typeof(object), typeof(DockingManager),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnActiveContentChanged));

        public static readonly DependencyProperty ThemeProperty = DependencyProperty.Register(
            nameof(Theme), typeof(Theme), typeof(DockingManager), new PropertyMetadata(null));

        public static readonly DependencyProperty LayoutUpdateStrategyProperty = DependencyProperty.Register(
            nameof(LayoutUpdateStrategy), typeof(ILayoutUpdateStrategy), typeof(DockingManager), new PropertyMetadata(null));

        public static readonly DependencyProperty LayoutItemTemplateSelectorProperty = DependencyProperty.Register(
            nameof(LayoutItemTemplateSelector), typeof(DataTemplateSelector), typeof(DockingManager), new PropertyMetadata(null, OnLookChanged));

        public static readonly DependencyProperty LayoutItemContainerStyleSelectorProperty = DependencyProperty.Register(
            nameof(LayoutItemContainerStyleSelector), typeof(StyleSelector), typeof(DockingManager), new PropertyMetadata(null, OnLookChanged));

        private readonly Border _host = new Border();
        private readonly Dictionary<LayoutContent, LayoutItem> _items = new Dictionary<LayoutContent, LayoutItem>();
        private readonly List<TabControl> _tabs = new List<TabControl>();
        private LayoutRoot _layout;

        public DockingManager()
        {
            AddVisualChild(_host);
            _layout = new LayoutRoot { RootPanel = new LayoutPanel() };
            _layout.RootPanel.Children.Add(new LayoutDocumentPane());
        }

        public IEnumerable DocumentsSource
        {
            get => (IEnumerable)GetValue(DocumentsSourceProperty);
            set => SetValue(DocumentsSourceProperty, value);
        }

        public IEnumerable AnchorablesSource
        {
            get => (IEnumerable)GetValue(AnchorablesSourceProperty);
            set => SetValue(AnchorablesSourceProperty, value);
        }

        /// <summary>The source item of the selected pane.</summary>
        public object ActiveContent
        {
            get => GetValue(ActiveContentProperty);
            set => SetValue(ActiveContentProperty, value);
        }

        /// <summary>Recorded only: the stand-in's visuals are plain.</summary>
        public Theme Theme
        {
            get => (Theme)GetValue(ThemeProperty);
            set => SetValue(ThemeProperty, value);
        }

        public ILayoutUpdateStrategy LayoutUpdateStrategy
        {
            get => (ILayoutUpdateStrategy)GetValue(LayoutUpdateStrategyProperty);
            set => SetValue(LayoutUpdateStrategyProperty, value);
        }

        /// <summary>Chooses the template that shows a source item inside its pane.</summary>
        public DataTemplateSelector LayoutItemTemplateSelector
        {
            get => (DataTemplateSelector)GetValue(LayoutItemTemplateSelectorProperty);
            set => SetValue(LayoutItemTemplateSelectorProperty, value);
        }

        /// <summary>Chooses the style of each pane's LayoutItem (Title, ContentId, CanClose, CloseCommand...).</summary>
        public StyleSelector LayoutItemContainerStyleSelector
        {
            get => (StyleSelector)GetValue(LayoutItemContainerStyleSelectorProperty);
            set => SetValue(LayoutItemContainerStyleSelectorProperty, value);
        }

        public LayoutRoot Layout
        {
            get => _layout;
            // This is a plain property here, unlike AvalonDock's Layout dependency property, so it
            // cannot be the target of a binding.
            set
            {
                _layout = value;
                Sync();
            }
        }

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var manager = (DockingManager)d;
            if (e.OldValue is INotifyCollectionChanged oldSource)
                oldSource.CollectionChanged -= manager.SourceCollectionChanged;
            if (e.NewValue is INotifyCollectionChanged newSource)
                newSource.CollectionChanged += manager.SourceCollectionChanged;
            manager.Sync();
        }

        private static void OnLookChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DockingManager)d).Sync();
        }

        private static void OnActiveContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = ((DockingManager)d)._items.Values.FirstOrDefault(i => Equals(i.Content, e.NewValue));
            if (item != null)
                item.IsSelected = true;
        }

        private void SourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Sync();
        }

        /// <summary>
        /// Drops panes whose item left the sources, places each new source item, then rebuilds the visuals.
        /// </summary>
        private void Sync()
        {
            var documents = DocumentsSource?.Cast<object>().ToList() ?? new List<object>();
            var anchorables = AnchorablesSource?.Cast<object>().ToList() ?? new List<object>();
            if (_layout.RootPanel == null)
                _layout.RootPanel = new LayoutPanel();

            foreach (var pane in Panes(_layout.RootPanel))
            {
                if (pane is LayoutDocumentPane documentPane)
                {
                    foreach (var gone in documentPane.Children.Where(c => !documents.Contains(c.Content)).ToList())
                        documentPane.Children.Remove(gone);
                }
                else if (pane is LayoutAnchorablePane anchorablePane)
                {
                    foreach (var gone in anchorablePane.Children.Where(c => !anchorables.Contains(c.Content)).ToList())
                        anchorablePane.Children.Remove(gone);
                }
            }

            var placed = Contents().Select(c => c.Content).ToList();
            object activate = null;
            foreach (var item in documents.Where(i => !placed.Contains(i)))
            {
                var document = new LayoutDocument { Content = item };
                var pane = Panes(_layout.RootPanel).OfType<LayoutDocumentPane>().FirstOrDefault() ?? AddPane(new LayoutDocumentPane());
                if (LayoutUpdateStrategy == null || !LayoutUpdateStrategy.BeforeInsertDocument(_layout, document, pane))
                    pane.Children.Add(document);
                LayoutUpdateStrategy?.AfterInsertDocument(_layout, document);
                activate = item;
            }
            foreach (var item in anchorables.Where(i => !placed.Contains(i)))
            {
                var anchorable = new LayoutAnchorable { Content = item };
                var pane = Panes(_layout.RootPanel).OfType<LayoutAnchorablePane>().FirstOrDefault() ?? AddPane(new LayoutAnchorablePane());
                if (LayoutUpdateStrategy == null || !LayoutUpdateStrategy.BeforeInsertAnchorable(_layout, anchorable, pane))
                    pane.Children.Add(anchorable);
                LayoutUpdateStrategy?.AfterInsertAnchorable(_layout, anchorable);
            }

            var contents = Contents().ToList();
            foreach (var gone in _items.Keys.Except(contents).ToList())
                _items.Remove(gone);
            foreach (var content in contents)
            {
                if (!_items.TryGetValue(content, out var item))
                    _items[content] = item = new LayoutItem(content);
                var style = LayoutItemContainerStyleSelector?.SelectStyle(content.Content, item);
                if (style != null)
                    item.Style = style;
                item.ContentTemplateSelector = LayoutItemTemplateSelector;
            }

            foreach (var tabs in _tabs)
                tabs.Items.Clear();
            _tabs.Clear();
            _host.Child = Build(_layout.RootPanel);
            if (activate != null)
                SetCurrentValue(ActiveContentProperty, activate);
        }

        private T AddPane<T>(T pane) where T : ILayoutPanelElement
        {
            _layout.RootPanel.Children.Add(pane);
            return pane;
        }

        internal IEnumerable<LayoutContent> Contents()
        {
            return Panes(_layout.RootPanel).SelectMany(Children);
        }

        internal static IEnumerable<LayoutContent> Children(ILayoutPanelElement pane)
        {
            return (IEnumerable<LayoutContent>)(pane as LayoutDocumentPane)?.Children ?? ((LayoutAnchorablePane)pane).Children;
        }

        internal static IEnumerable<ILayoutPanelElement> Panes(ILayoutPanelElement element)
        {
            if (element is LayoutPanel panel)
                return panel.Children.SelectMany(Panes);
            return element == null ? Enumerable.Empty<ILayoutPanelElement>() : new[] { element };
        }

        private UIElement Build(ILayoutPanelElement element)
        {
            if (element is LayoutPanel panel)
            {
                // Children are laid side by side with no resizers between them, unlike AvalonDock,
                // where the user can drag a splitter to resize neighbouring panes.
                var grid = new Grid();
                var horizontal = panel.Orientation == Orientation.Horizontal;
                foreach (var child in panel.Children.Where(c => Panes(c).SelectMany(Children).Any()))
                {
                    var size = child is LayoutAnchorablePane pane
                        ? (horizontal ? pane.DockWidth : pane.DockHeight)
                        : new GridLength(1, GridUnitType.Star);
                    var visual = Build(child);
                    if (horizontal)
                    {
                        Grid.SetColumn(visual, grid.ColumnDefinitions.Count);
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = size });
                    }
                    else
                    {
                        Grid.SetRow(visual, grid.RowDefinitions.Count);
                        grid.RowDefinitions.Add(new RowDefinition { Height = size });
                    }
                    grid.Children.Add(visual);
                }
                return grid;
            }

            // This is a plain TabControl, so tabs cannot be dragged out into floating windows as
            // they can in AvalonDock's pane controls.
            var tabs = new TabControl { TabStripPlacement = element is LayoutAnchorablePane ? Dock.Bottom : Dock.Top };
            foreach (var content in Children(element))
                tabs.Items.Add(_items[content]);
            tabs.SelectedItem = tabs.Items.Cast<LayoutItem>().FirstOrDefault(i => Equals(i.Content, ActiveContent))
                                ?? tabs.Items.Cast<object>().FirstOrDefault();
            tabs.SelectionChanged += (s, e) =>
            {
                if (e.OriginalSource == tabs && tabs.SelectedItem is LayoutItem selected)
                    SetCurrentValue(ActiveContentProperty, selected.Content);
            };
            _tabs.Add(tabs);
            return tabs;
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => _host;

        protected override Size MeasureOverride(Size constraint)
        {
            _host.Measure(constraint);
            return _host.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _host.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }
    }
}
