using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ChartViewer.Model;

namespace ChartViewer.Components.PlotKey;

public class PlotKeyVisual : Canvas
{
    private PlotKeyModel _model;

    public PlotKeyVisual() {}

    public PlotKeyModel Model
    {
        get => _model;
        set
        {
            _model = value;
            if (Model == null)
            {
                return;
            }

            UpdateInitialProperties();
            InvalidateVisual();
        }
    }

    /// <summary>
    /// Here we are updating the initial properties.The reason to put this into a method becuse we need to update
    /// properties when a model is ready and finalized.
    /// </summary>
    private void UpdateInitialProperties()
    {
        var colorObject = ColorConverter.ConvertFromString(Model.Definition.Background);
        if (colorObject is Color color)
        {
            Background = new SolidColorBrush(color);
        }

        if (Model.Definition.IsVertical())
        {
            Width = Model.DefaultWidth;
            Margin = new Thickness(2, 0, 2, 0);
        }
        else if (Model.Definition.IsHorizontal())
        {
            Height = Model.DefaultHeight;
            Margin = new Thickness(0, 2, 0, 2);
        }
    }

}
