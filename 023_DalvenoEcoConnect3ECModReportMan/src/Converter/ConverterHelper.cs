/*
 * Static helpers behind the WPF converters: UTF-8 text to and from Base64, and Base64 image bytes
 * to a BitmapImage; each returns null for null input and calls ToString on any other value.
 */
using System.IO;
using System.Text;
using System.Windows.Media.Imaging;

namespace Dalveno.EcoConnect3.ECModReportManager.Converter
{
    public static class ConverterHelper
    {
        public static string ConvertBase64StringToString(object base64String)
        {
            // Malformed Base64 makes FromBase64String throw FormatException, and nothing here
            // catches it.
            return base64String != null ? Encoding.UTF8.GetString(System.Convert.FromBase64String(base64String.ToString())) : null;
        }

        public static string ConvertStringToBaseString(object stringValue)
        {
            return stringValue != null ? System.Convert.ToBase64String(Encoding.UTF8.GetBytes(stringValue.ToString())) : null;
        }

        public static BitmapImage ConvertBase64StringToBitmapImage(object base64String)
        {
            if (base64String == null)
            {
                return null;
            }

            var base64 = base64String.ToString();

            var image = new BitmapImage();
            using (var mem = new MemoryStream(System.Convert.FromBase64String(base64)))
            {
                mem.Position = 0;
                image.BeginInit();
                // OnLoad makes EndInit read the whole stream at once, so the image stays usable
                // after the using block disposes the MemoryStream.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = mem;
                image.EndInit();
            }
            return image;
        }
    }
}
