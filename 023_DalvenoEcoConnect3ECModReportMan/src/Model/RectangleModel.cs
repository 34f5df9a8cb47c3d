/*
 * Rectangle element of the report layout, with fill, stroke and stroke thickness edited in the
 * property grid. Each color is kept twice, as a Color for the grid and as a string for XML, and
 * the two setters assign each other. Loading XML through the string therefore sets the Color, and
 * editing the Color refreshes the string. The equality check at the top of each setter ends that
 * mutual update.
 */
using System.Windows.Media;
using System.Xml.Serialization;
using Dalveno.EcoConnect.EcoConnectFoundation;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;

namespace Dalveno.EcoConnect3.ECModReportManager.Model;

[Serializable]
[XmlRoot("Rectangle Model")]
public sealed class RectangleModel : BaseModel
{
    /// <summary>
    /// New rectangles start at 200 by 60 with a minimum of 20 by 20; the colors are assigned
    /// through their setters, which also fill the color strings.
    /// </summary>
    public RectangleModel()
    {
        Width = 200;
        Height = 60;
        FillColor = Colors.LemonChiffon;
        StrokeColor = Colors.Transparent;
        StrokeThickness = 1;
        MinWidth = 20;
        MinHeight = 20;
    }

    /// <summary>
    /// RectangleWidth and RectangleHeight are hidden from the grid but still written to XML, at
    /// element positions 8 and 9.
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    [XmlElement(Order = 8)]
    public float RectangleWidth { get; set; }

    [System.ComponentModel.Browsable(false)]
    [XmlElement(Order = 9)]
    public float RectangleHeight { get; set; }

    [System.ComponentModel.Category("Rectangle")]
    [System.ComponentModel.DisplayName("Fill")]
    [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(3)]
    [XmlIgnore]
    public Color FillColor
    {
        get => _fillColor;
        set
        {
            // Trace: FillColor = LemonChiffon stores the color and sets FillColorInString, whose
            // setter assigns FillColor again from the string; when that yields the same color,
            // this check returns at once.
            if (_fillColor == value) return;
            _fillColor = value;
            FillColorInString = _fillColor.ConvertToString();
            OnPropertyChanged();
        }
    }

    [System.ComponentModel.Category("Rectangle")]
    [System.ComponentModel.DisplayName("Stroke")]
    [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(3)]
    [XmlIgnore]
    public Color StrokeColor
    {
        get => _strokeColor;
        set
        {
            if (_strokeColor == value) return;
            _strokeColor = value;
            StrokeColorInString = _strokeColor.ConvertToString();
            OnPropertyChanged();
        }
    }

    [System.ComponentModel.Browsable(false)]
    [XmlElement(Order = 12)]
    public string StrokeColorInString
    {
        get => _strokeColorInString;
        set
        {
            if (_strokeColorInString == value) return;
            _strokeColorInString = value;
            OnPropertyChanged();
            StrokeColor = _strokeColorInString.ConvertToColor();
        }
    }

    [System.ComponentModel.Category("Rectangle")]
    [System.ComponentModel.DisplayName("Stroke Thickness")]
    [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(3)]
    [XmlElement(Order = 11)]
    public float StrokeThickness
    {
        get => _strokeThickness;
        set
        {
            if (Equals(_strokeThickness, value)) return;
            _strokeThickness = value;
            OnPropertyChanged();
        }
    }

    [System.ComponentModel.Browsable(false)]
    [XmlElement(Order = 10)]
    public string FillColorInString
    {
        get => _fillColorInString;
        set
        {
            if (_fillColorInString == value) return;
            _fillColorInString = value;
            FillColor = _fillColorInString.ConvertToColor();
            OnPropertyChanged();
        }
    }

    #region Private Fields

    [NonSerialized] private Color _fillColor;
    private string _fillColorInString;

    private float _strokeThickness;

    [NonSerialized] private Color _strokeColor;

    private string _strokeColorInString;

    #endregion
}
