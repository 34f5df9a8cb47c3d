// Stand-in for FirstFloor ModernUI's window, tab, button and progress ring controls; their looks
// are in Themes/Generic.xaml.
using System;
using System.Windows;
using System.Windows.Controls;
using FirstFloor.ModernUI.Presentation;

namespace FirstFloor.ModernUI.Windows.Controls
{
    /// <summary>A window whose client area is a ModernFrame showing the page at ContentSource.</summary>
    public class ModernWindow : Window
    {
        public static readonly DependencyProperty ContentSourceProperty = DependencyProperty.Register("ContentSource",
            typeof(Uri), typeof(ModernWindow));

        static ModernWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ModernWindow), new FrameworkPropertyMetadata(typeof(ModernWindow)));
        }

        public Uri ContentSource
        {
            get { return (Uri)GetValue(ContentSourceProperty); }
            set { SetValue(ContentSourceProperty, value); }
        }
    }

    public class ModernButton : Button
    {
    }

    public class ModernProgressRing : Control
    {
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive",
            typeof(bool), typeof(ModernProgressRing));

        static ModernProgressRing()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ModernProgressRing), new FrameworkPropertyMetadata(typeof(ModernProgressRing)));
        }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }
    }

    /// <summary>The one layout the stand-in draws: links as tabs above the page.</summary>
    public enum TabLayout
    {
        Tab
    }

    /// <summary>Shows its Links as tabs and the page at SelectedSource below them.</summary>
    public class ModernTab : Control
    {
        public static readonly DependencyProperty SelectedSourceProperty = DependencyProperty.Register("SelectedSource",
            typeof(Uri), typeof(ModernTab), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        static ModernTab()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ModernTab), new FrameworkPropertyMetadata(typeof(ModernTab)));
        }

        public LinkCollection Links { get; } = new LinkCollection();

        public TabLayout Layout { get; set; }

        public Uri SelectedSource
        {
            get { return (Uri)GetValue(SelectedSourceProperty); }
            set { SetValue(SelectedSourceProperty, value); }
        }
    }
}
