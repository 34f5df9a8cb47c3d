/*
 * A Button that shows an image beside its content. The default style in Themes/Generic.xaml
 * draws Image and Content side by side; Click is the Button's own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CommonElements
{
    public class ImageButton : Button
    {
        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register(
            "Image", typeof(ImageSource), typeof(ImageButton), new PropertyMetadata(null));

        public ImageSource Image
        {
            get { return (ImageSource)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        static ImageButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageButton), new FrameworkPropertyMetadata(typeof(ImageButton)));
        }
    }
}
