/*
 * Carries the newly selected image to ImageChanged listeners; the value is fixed at construction.
 */
namespace DALVENO.EcoConnect2.Module.Image.Helper
{
  using Model2;
  using System;

  public class ImageChangedEventArgs : EventArgs
  {
    public ImageModel SelectedItem { get; private set; }

    public ImageChangedEventArgs(ImageModel selectedItem)
    {
      SelectedItem = selectedItem;
    }
  }
}
