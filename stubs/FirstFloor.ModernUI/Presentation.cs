// Stand-in for FirstFloor ModernUI's presentation types: links and the appearance manager, which
// swaps the theme dictionary and sets the accent and font-size resources of the application.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace FirstFloor.ModernUI.Presentation
{
    public class Link
    {
        public string DisplayName { get; set; }

        public Uri Source { get; set; }
    }

    public class LinkCollection : ObservableCollection<Link>
    {
    }

    public enum FontSize
    {
        Large,
        Small
    }

    /// <summary>
    /// Its ThemeSource, AccentColor and FontSize are write-only in this stub, unlike ModernUI's
    /// AppearanceManager, where each of them also has a getter.
    /// </summary>
    public class AppearanceManager
    {
        public static readonly Uri LightThemeSource = new Uri("/FirstFloor.ModernUI;component/Assets/ModernUI.Light.xaml", UriKind.Relative);

        private ResourceDictionary _theme;

        public static AppearanceManager Current { get; } = new AppearanceManager();

        private static ResourceDictionary Resources => Application.Current.Resources;

        public Uri ThemeSource
        {
            set
            {
                if (_theme != null)
                {
                    Resources.MergedDictionaries.Remove(_theme);
                }
                _theme = new ResourceDictionary { Source = value };
                Resources.MergedDictionaries.Add(_theme);
            }
        }

        public Color AccentColor
        {
            set
            {
                Resources["AccentColor"] = value;
                Resources["Accent"] = new SolidColorBrush(value);
            }
        }

        public FontSize FontSize
        {
            set { Resources["DefaultFontSize"] = value == FontSize.Large ? 13D : 11D; }
        }
    }
}
