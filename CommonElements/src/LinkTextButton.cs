/*
 * A Button drawn as link text: LabelText in NormalColor, switching to HighlightColor and
 * underlined while the mouse is over it (style in Themes/Generic.xaml). Click is the Button's own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CommonElements
{
    public class LinkTextButton : Button
    {
        public static readonly DependencyProperty NormalColorProperty = DependencyProperty.Register(
            "NormalColor", typeof(Color), typeof(LinkTextButton), new PropertyMetadata(Colors.Blue));

        public static readonly DependencyProperty HighlightColorProperty = DependencyProperty.Register(
            "HighlightColor", typeof(Color), typeof(LinkTextButton), new PropertyMetadata(Colors.DodgerBlue));

        public static readonly DependencyProperty LabelTextProperty = DependencyProperty.Register(
            "LabelText", typeof(string), typeof(LinkTextButton), new PropertyMetadata(""));

        public Color NormalColor
        {
            get { return (Color)GetValue(NormalColorProperty); }
            set { SetValue(NormalColorProperty, value); }
        }

        public Color HighlightColor
        {
            get { return (Color)GetValue(HighlightColorProperty); }
            set { SetValue(HighlightColorProperty, value); }
        }

        public string LabelText
        {
            get { return (string)GetValue(LabelTextProperty); }
            set { SetValue(LabelTextProperty, value); }
        }

        static LinkTextButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LinkTextButton), new FrameworkPropertyMetadata(typeof(LinkTextButton)));
        }
    }
}
