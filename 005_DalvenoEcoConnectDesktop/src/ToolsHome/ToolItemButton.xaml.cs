/*
 * Acts as a clickable tile: hovering shows IconBorder, pressing the left button shows OuterBorder,
 * and releasing hides it and raises Clicked. A click counts when the button is released over the
 * grid, wherever the press started.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dalveno.EcoConnectDesktop.ToolsHome
{
  /// <summary>
  /// Interaction logic for ToolItemButton.xaml
  /// </summary>
  public partial class ToolItemButton : UserControl
  {

    public ToolItemButton()
    {
      InitializeComponent();
    }


    private void MEnter(object sender, MouseEventArgs e)
    {
      IconBorder.Visibility = Visibility.Visible;
    }

    private void MLeave(object sender, MouseEventArgs e)
    {
      IconBorder.Visibility = Visibility.Collapsed;
    }

    private void OnMLBDown(object sender, MouseButtonEventArgs e)
    {
      OuterBorder.Visibility = Visibility.Visible;
    }

    private void OnMLBUp(object sender, MouseButtonEventArgs e)
    {
      OuterBorder.Visibility = Visibility.Collapsed;
      InvokeClicked();
    }

    #region Events

    public event EventHandler Clicked;

    /// <summary>
    /// Public, so code can fire Clicked without a mouse release; with no subscribers it does
    /// nothing.
    /// </summary>
    public void InvokeClicked()
    {
      if (Clicked != null)
        Clicked(this, new EventArgs());
    }

    #endregion Events

  }
}
