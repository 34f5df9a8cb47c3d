/*
 * Element that holds a product model, the image control, and crossfade and loop timing settings,
 * and tells listeners through ImageChanged when the shown image changes.
 */
namespace DALVENO.EcoConnect2.Module.Image.Helper
{
  using Model2;
  using DALVENO.EcoConnect2.Module.Image.component;
  using System.Windows;

  public class ImageSequencer : FrameworkElement
  {
    public delegate void ImageChangedEventHandler(object sender, ImageChangedEventArgs e);

    public ImageProductModel Model { get; set; } 

    public event ImageChangedEventHandler ImageChanged;

    public ImageControl Control { get; set; }


    public double CrossfadeTimeMillis { get; set; }

    public double InterfadeLatencyMillis { get; set; }

    public double LoopRecycleLatencyMillis { get; set; }
    
    private void RaiseImageChangedEvent(ImageModel item)
    {
      // Copying the delegate first means a handler removed between the null check and the call
      // cannot leave a null delegate to invoke.
      ImageChangedEventHandler handler = ImageChanged;
      if (handler != null)
      {
        handler(this, new ImageChangedEventArgs(item));
      }
    }

    public void ResetSequence()
    {
    }

    public void StartAnimation()
    {
    }

    public void StopAnimation()
    {
    }

    public void StepForward()
    {
    }

    public void StepBackward()
    {
    }
  }
}
