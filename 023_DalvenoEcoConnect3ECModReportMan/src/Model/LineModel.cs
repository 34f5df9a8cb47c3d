/*
 * Describes a straight line drawn inside a report box: start and end points in the box's
 * coordinates, plus colour and thickness. The colour is kept as a WPF Color for the property grid
 * and as a string for XML. The end point is clamped against the box size at the moment it is set.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Windows.Media;
using System.Xml.Serialization;
using Dalveno.EcoConnect.EcoConnectFoundation;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

#endregion

namespace Dalveno.EcoConnect3.ECModReportManager.Model
{
    [Serializable]
    [XmlRoot("LineModel")]
    public sealed class LineModel : BaseModel
    {
        private float _xEnd;
        private float _yEnd;
        [NonSerialized]
        private Color _strokeColor;
        private string _strokeColorInString;

        //pixel
        private float _xStart;
        private float _yStart;
        private float _strokeThickness;

        private const float Offset = 0;

        public LineModel()
        {
            Height = 40;
            Width = 150;

            StrokeColor = Colors.Black;
            StrokeThickness = 1f;
            XStart = Offset;
            XEnd = Width;
            YStart = 10;
            YEnd = YStart;
        }

        [Category("Line")]
        [DisplayName("X Start")]
        [XmlElement(Order = 8)]
        [PropertyOrder(1)]
        public float XStart
        {
            get => _xStart;
            set
            {
                if (Equals(_xStart, value)) return;
                _xStart = value;

                OnPropertyChanged("XStart");
            }
        }

        [Category("Line")]
        [DisplayName("Y Start")]
        [XmlElement(Order = 9)]
        [PropertyOrder(2)]
        public float YStart
        {
            get => _yStart;
            set
            {
                if (Equals(value, _yStart)) return;
                _yStart = value;
                OnPropertyChanged("YStart");
            }
        }

        [Category("Line")]
        [DisplayName("X End")]
        [XmlElement(Order = 10)]
        [PropertyOrder(3)]
        public float XEnd
        {
            get => _xEnd;
            set
            {
                if (Equals(_xEnd, value)) return;
                // The clamp uses Width as it stands at this assignment; later resizing does not
                // re-clamp. With Width 150, a value of 200 becomes 150. XStart and YStart have no
                // limit.
                if (value > Width)
                    value = Width;
                _xEnd = value;
                OnPropertyChanged("XEnd");
            }
        }

        [Category("Line")]
        [DisplayName("Y End")]
        [XmlElement(Order = 11)]
        [PropertyOrder(4)]
        public float YEnd
        {
            get => _yEnd;
            set
            {
                if (Equals(_yEnd, value)) return;
                // The end is kept 20 short of the box height: with Height 40, a value of 35
                // becomes 20.
                if (value > Height - 20f)
                    value = Height - 20f;
                _yEnd = value;
                OnPropertyChanged("YEnd");
            }
        }

        [Category("Line")]
        [DisplayName("Color")]
        [XmlIgnore]
        public Color StrokeColor
        {
            get => _strokeColor;
            set
            {
                if (_strokeColor == value) return;
                _strokeColor = value;

                // Writes the string field directly rather than through StrokeColorInString, so
                // there is no round trip and no StrokeColorInString notice from this path.
                _strokeColorInString = _strokeColor.ConvertToString();
                OnPropertyChanged("StrokeColor");
            }
        }

        [Browsable(false)]
        [XmlElement(Order = 12)]
        [PropertyOrder(5)]
        public string StrokeColorInString
        {
            get => _strokeColorInString;
            set
            {
                if (_strokeColorInString == value) return;
                _strokeColorInString = value;

                // When the parsed colour differs, the StrokeColor setter overwrites
                // _strokeColorInString with ConvertToString of that colour, so the stored text
                // ends up in the converter's form rather than as it was given.
                StrokeColor = _strokeColorInString.ConvertToColor();
                OnPropertyChanged("StrokeColorInString");
            }
        }

        [Category("Line")]
        [DisplayName("Line Thickness")]
        [PropertyOrder(6)]
        [XmlElement(Order = 13)]
        public float StrokeThickness
        {
            get => _strokeThickness;
            set
            {
                if (Equals(_strokeThickness, value)) return;
                _strokeThickness = value;

                OnPropertyChanged("StrokeThickness");
            }
        }
    }
}
