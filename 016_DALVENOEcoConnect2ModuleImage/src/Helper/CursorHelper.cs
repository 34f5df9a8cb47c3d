/*
 * Loads the zoom-in and zoom-out cursors from this assembly's embedded resources on first use and
 * caches each one for reuse.
 */
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace DALVENO.EcoConnect2.Module.Image.Helper
{
  public static class CursorHelper
  {
    private static Cursor zoomIn;
    private static Cursor zoomOut;

    public static Cursor ZoomIn
    {
      get
      {
        if (zoomIn == null)
        {
          lock (typeof(CursorHelper))
          {
            // Checked again inside the lock, so a cursor that another thread loaded in the
            // meantime is returned rather than loaded twice.
            if (zoomIn != null)
            {
              return zoomIn;
            }

            zoomIn = LoadCursor("/Dalveno.EcoConnect2.Module.Image;component/Cursors/zoom_in.cur");
          }
        }

        return zoomIn;
      }
    }

    public static Cursor ZoomOut
    {
      get
      {
        if (zoomOut == null)
        {
          lock (typeof(CursorHelper))
          {
            if (zoomOut != null)
            {
              return zoomOut;
            }

            zoomOut = LoadCursor("/Dalveno.EcoConnect2.Module.Image;component/Cursors/zoom_out.cur");
          }
        }

        return zoomOut;
      }
    }

    /// <summary>
    /// Resolves a pack-style resource path through Application and builds a cursor from its stream,
    /// closing the stream once the cursor is created.
    /// </summary>
    private static Cursor LoadCursor(string uriString)
    {
      var info = Application.GetResourceStream(new System.Uri(uriString, System.UriKind.RelativeOrAbsolute));

      var cursor = new Cursor(info.Stream);
      info.Stream.Close();

      return cursor;
    }
  }
}
