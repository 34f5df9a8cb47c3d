/*
 * Decodes image bytes or files into WPF bitmaps, optionally downscaled for thumbnails.
 */
using System.IO;
using System.Windows.Media.Imaging;

namespace DALVENO.EcoConnect2.Module.Image.Helper
{
  public class ImageHelper
  {
    public static BitmapImage GetBitmapImage(string filename)
    {
      return BitmapImageFromByteArray(File.ReadAllBytes(filename));
    }
    public static BitmapImage BitmapImageFromByteArray(byte[] array)
    {
      var image = new BitmapImage();
      using (MemoryStream stream = new MemoryStream(array))
      {
        stream.Position = 0;

        image.BeginInit();
        // OnLoad decodes the whole image during EndInit, which is why the stream can be disposed
        // right after.
        image.CacheOption = BitmapCacheOption.OnLoad;
        image.UriSource = null;
        image.StreamSource = stream;
        image.EndInit();
      }
      return image;
    }

    public static BitmapImage BitmapThumbFromByteArray(byte[] array,int height)
    {
        var image = new BitmapImage();
        using (MemoryStream stream = new MemoryStream(array))
        {
            stream.Position = 0;

            image.BeginInit();
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.UriSource = null;
            image.StreamSource = stream;
            // Only the height is set, so the width scales to keep the aspect ratio. For example,
            // an 800 by 600 image asked for height 100 decodes to about 133 by 100.
            image.DecodePixelHeight = height;
            image.EndInit();
        }
        return image;
    }

  }
}
