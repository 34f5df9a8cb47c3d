/*
 * Shows a three-button prompt; whichever button is clicked first disables the buttons, stores the
 * matching MessageBoxResult and raises ResultObtained with that result. The instance therefore
 * gives one answer, which listeners receive in the event arguments and can also read back from
 * Result.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Dalveno.EcoConnectDesktop.UtilViews
{

    public delegate void YesNoCancelEventHandler(object sender, YesNoCancelEventArgs e);

  /// <summary>
  /// Interaction logic for SimpleYesNoCancel.xaml
  /// </summary>
  public partial class SimpleYesNoCancelPrompt : UserControl
  {

    public SimpleYesNoCancelPrompt()
    {
      InitializeComponent();
      DataContext = this;
    }

    public string Header { get; set; }
    public string Message { get; set; }

    public MessageBoxResult Result { get; private set; }


    /// <summary>
    /// Raised once per prompt, because the first click disables the buttons.
    /// </summary>
    public event YesNoCancelEventHandler ResultObtained;

    private void InvokeResultObtained()
    {
      // With no subscribers the answer is only stored in Result.
      if (ResultObtained != null)
      {
        ResultObtained(this, new YesNoCancelEventArgs(Result));
      }
    }

    private void OnYes(object sender, RoutedEventArgs e)
    {
      // Disabling the panel before raising the event blocks a second answer while listeners handle
      // the first.
      ButtonPanel.IsEnabled = false;
      Result = MessageBoxResult.Yes;
      InvokeResultObtained();
    }

    private void OnNo(object sender, RoutedEventArgs e)
    {
      ButtonPanel.IsEnabled = false;
      Result = MessageBoxResult.No;
      InvokeResultObtained();
    }

    private void OnCancel(object sender, RoutedEventArgs e)
    {
      ButtonPanel.IsEnabled = false;
      Result = MessageBoxResult.Cancel;
      InvokeResultObtained();
    }
  }

  /// <summary>
  /// Carries the chosen MessageBoxResult to ResultObtained listeners.
  /// </summary>
  public class YesNoCancelEventArgs : EventArgs
  {
    public YesNoCancelEventArgs(MessageBoxResult result)
    {
      Result = result;
    }

    public MessageBoxResult Result { get; set; }

  }

}
