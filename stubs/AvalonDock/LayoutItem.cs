// Stand-in for AvalonDock's pane item container: the tab that shows one source item in the stand-in
// DockingManager. LayoutItemContainerStyleSelector styles it; its DataContext is the source item, so a
// style binds e.g. Title="{Binding Title}" and ContentId="{Binding ContentId}".
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using AvalonDock.Layout;

namespace AvalonDock.Controls
{
    public class LayoutItem : TabItem
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            nameof(Title), typeof(string), typeof(LayoutItem), new PropertyMetadata(null));

        public static readonly DependencyProperty ContentIdProperty = DependencyProperty.Register(
            nameof(ContentId), typeof(string), typeof(LayoutItem),
            new PropertyMetadata(null, (d, e) => ((LayoutItem)d).Model.ContentId = (string)e.NewValue));

        public static readonly DependencyProperty CanCloseProperty = DependencyProperty.Register(
            nameof(CanClose), typeof(bool), typeof(LayoutItem), new PropertyMetadata(true));

        public static readonly DependencyProperty CloseCommandProperty = DependencyProperty.Register(
            nameof(CloseCommand), typeof(ICommand), typeof(LayoutItem), new PropertyMetadata(null));

        /// <summary>
        /// CloseCommand starts as null here, so the close button does nothing until a style binds a
        /// command, unlike AvalonDock, which falls back to a default command that closes the item.
        /// </summary>
        internal LayoutItem(LayoutContent model)
        {
            Model = model;
            DataContext = model.Content;
            Content = model.Content;

            var title = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
            title.SetBinding(TextBlock.TextProperty, new Binding(nameof(Title)) { Source = this });
            var close = new Button { Content = "\u00D7", Margin = new Thickness(6, 0, 0, 0), Padding = new Thickness(3, 0, 3, 0) };
            close.SetBinding(ButtonBase.CommandProperty, new Binding(nameof(CloseCommand)) { Source = this });
            close.SetBinding(VisibilityProperty, new Binding(nameof(CanClose)) { Source = this, Converter = new BooleanToVisibilityConverter() });
            var header = new StackPanel { Orientation = Orientation.Horizontal };
            header.Children.Add(title);
            header.Children.Add(close);
            Header = header;
        }

        /// <summary>The layout element this tab shows.</summary>
        public LayoutContent Model { get; }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        /// <summary>Copied into the layout element, which the layout XML stores.</summary>
        public string ContentId
        {
            get => (string)GetValue(ContentIdProperty);
            set => SetValue(ContentIdProperty, value);
        }

        public bool CanClose
        {
            get => (bool)GetValue(CanCloseProperty);
            set => SetValue(CanCloseProperty, value);
        }

        public ICommand CloseCommand
        {
            get => (ICommand)GetValue(CloseCommandProperty);
            set => SetValue(CloseCommandProperty, value);
        }
    }
}
