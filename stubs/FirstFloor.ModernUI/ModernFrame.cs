// Stand-in for FirstFloor ModernUI's ModernFrame: shows the XAML page at Source, asking the page
// it leaves (IContent) whether it may go, and telling both pages about the move.
using System;
using System.Windows;
using System.Windows.Controls;
using FirstFloor.ModernUI.Windows.Navigation;

namespace FirstFloor.ModernUI.Windows.Controls
{
    public class ModernFrame : ContentControl
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(Uri),
            typeof(ModernFrame), new PropertyMetadata(null, (d, e) => ((ModernFrame)d).Navigate((Uri)e.OldValue, (Uri)e.NewValue)));

        private bool _reverting;

        public Uri Source
        {
            get { return (Uri)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        private void Navigate(Uri oldSource, Uri newSource)
        {
            if (_reverting)
            {
                return;
            }
            var current = Content as IContent;
            if (current != null)
            {
                var args = new NavigatingCancelEventArgs();
                current.OnNavigatingFrom(args);
                if (args.Cancel)
                {
                    // SetCurrentValue keeps a binding or template binding on Source in place.
                    _reverting = true;
                    SetCurrentValue(SourceProperty, oldSource);
                    _reverting = false;
                    return;
                }
            }

            var content = newSource == null ? null : Application.LoadComponent(newSource);
            Content = content;
            current?.OnNavigatedFrom(new NavigationEventArgs());
            (content as IContent)?.OnNavigatedTo(new NavigationEventArgs());
        }
    }
}
