/*
 * Abstract WPF Control base for CommonXAxis, adding no state or behaviour.
 */
using System.Windows.Controls;

namespace ChartViewer.Components.CommonTimeAxis
{
    public abstract class CommonAxis : Control
    {
        protected CommonAxis()
        {
       
        }
    }
}
