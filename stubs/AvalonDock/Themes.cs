// Stand-in for AvalonDock's themes (AvalonDock.Themes): the theme names 005's workspaces choose
// from. The stand-in's docking visuals are plain, so a theme only records the choice.
namespace AvalonDock.Themes
{
    public abstract class Theme
    {
    }

    public class GenericTheme : Theme
    {
    }

    public class AeroTheme : Theme
    {
    }

    public class VS2010Theme : Theme
    {
    }

    public class MetroTheme : Theme
    {
    }

    public class ExpressionDarkTheme : Theme
    {
    }

    public class ExpressionLightTheme : Theme
    {
    }
}
