using System.Windows.Input;

namespace DALVENO.EcoConnect2.Module.Image.Helper
{
  public static class MouseButtonHelper
  {
    /// <summary>
    /// Checks left, right, middle and then the two extra buttons, and returns the first one found
    /// pressed. With left and right both held it returns Left; with none pressed it returns null.
    /// </summary>
    public static MouseButton? GetMouseButton(this MouseEventArgs e)
    {
      if (e.LeftButton == MouseButtonState.Pressed)
      {
        return MouseButton.Left;
      }
      if (e.RightButton == MouseButtonState.Pressed)
      {
        return MouseButton.Right;
      }
      if (e.MiddleButton == MouseButtonState.Pressed)
      {
        return MouseButton.Middle;
      }
      if (e.XButton1 == MouseButtonState.Pressed)
      {
        return MouseButton.XButton1;
      }
      if (e.XButton2 == MouseButtonState.Pressed)
      {
        return MouseButton.XButton2;
      }
      return null;
    }
  }
}
