/*
 * Holds a text field placed on a report: its text, font, colour and how that text is produced. The
 * WPF font and colour objects are kept out of XML and binary serialization. Each has a string or
 * bool twin that is saved instead, and setting either side rebuilds the other, so reading the XML
 * back restores the WPF values. Choosing FieldSelected generates the text from the clock or the
 * signed-in user, and DateFormat regenerates the date text.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect.EcoConnectFoundation;
using Dalveno.EcoConnect2.ECCommonServices.Identity;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

#endregion

namespace Dalveno.EcoConnect3.ECModReportManager.Model
{
    [Serializable]
    [XmlRoot(ElementName = "FieldDataModel")]
    public sealed class FieldDataModel : BaseModel
    {
        private int _fontSize;
        [NonSerialized]
        private FontFamily _fontFamily;
        private string _fontFamilyInString;
        [NonSerialized]
        private Color _foreground;
        private string _formatString;
        private FieldDataSelectEnum _fieldSelected;
        private string _fieldData;
        [NonSerialized]
        private FontWeight _fontWeight;
        [NonSerialized]
        private FontStyle _fontStyle;
        private string _foregroundInString;
        private bool _isItalic;

        private bool _isBold;

        /// <summary>
        /// Assigning through the setters rather than the fields also fills the saved twins:
        /// FontFamily writes FontFamilyInString and Foreground writes ForegoundInString.
        /// </summary>
        public FieldDataModel()
        {
            Width = 150;
            Height = 40;
            FontFamily = new FontFamily("Segoe UI");
            FontSize = 12;
            Foreground = Colors.Black;
            FieldData = null;
            DateFormat = "dd MMM yyyy";
            FontWeight = FontWeights.Normal;
            MinWidth = 30;
            MinHeight = 15;
        }



        /// <summary>
        /// Saved at Order 9, ahead of FieldSelected at Order 12, so when a CurrentDate field is
        /// loaded its saved text is replaced by the date at load time.
        /// </summary>
        [Browsable(false)]
        [XmlElement(Order = 9)]
        public string FieldData
        {
            get => _fieldData;
            set
            {
                if (_fieldData == value) return;
                _fieldData = value;
                OnPropertyChanged("FieldData");
            }
        }

        [Category("Text")] [DisplayName("Font Family")] [XmlIgnore]
        public FontFamily FontFamily
        {
            get => _fontFamily;
            set
            {
                if (Equals(_fontFamily, value)) return;
                _fontFamily = value;
                OnPropertyChanged("FontFamily");

                // FontFamilyInString builds a new FontFamily and comes back into this setter; the
                // string equality check there ends the round trip once the name repeats.
                FontFamilyInString = _fontFamily.ToString();
            }
        }

        [Browsable(false)]
        [XmlElement(ElementName = "FontFamily", Order = 14)]
        public string FontFamilyInString
        {
            get => _fontFamilyInString;
            set
            {
                if (_fontFamilyInString == value) return;
                _fontFamilyInString = value;
                // This is how the XmlIgnore FontFamily gets its value when the saved FontFamily
                // element is read; no change notice is raised for the string itself.
                FontFamily = new FontFamily(_fontFamilyInString);
            }
        }

        [Category("Text")] [DisplayName("Font Size")] [XmlElement(Order = 10)]
        public int FontSize
        {
            get => _fontSize;
            set
            {
                if (_fontSize == value) return;
                _fontSize = value;
                OnPropertyChanged("FontSize");
            }
        }

        [Category("Text")] [DisplayName("Foreground")] [XmlIgnore]
        public Color Foreground
        {
            get => _foreground;
            set
            {
                if (Equals(_foreground, value)) return;
                _foreground = value;
                OnPropertyChanged("Foreground");

                // Same pairing as the font: ForegoundInString converts back with ConvertToColor
                // and re-enters here, and its string check stops the loop.
                ForegoundInString = _foreground.ConvertToString();
            }
        }

        [Browsable(false)]
        [XmlElement(ElementName = "Foreground", Order = 11)]
        public string ForegoundInString
        {
            get => _foregroundInString;
            set
            {
                if (_foregroundInString == value) return;
                _foregroundInString = value;
                Foreground = _foregroundInString.ConvertToColor();
            }
        }

        [Browsable(false)] [XmlElement(Order = 8)]
        public bool IsConstant { get; set; }

        [Category("Text")]
        [DisplayName("Date Format")]
        [Browsable(true)]
        [XmlElement(Order = 13)]
        public string DateFormat
        {
            get => _formatString;
            set
            {
                if (_formatString == value) return;
                _formatString = value;
                OnPropertyChanged("DateFormat");
                // Only a date field's text depends on the format; otherwise the format is just
                // stored. With "dd MMM yyyy" the text is "DATE: " followed by the day, the short
                // month name and the four-digit year.
                if (FieldSelected != FieldDataSelectEnum.CurrentDate) return;
                FieldData = "DATE: " + DateTime.Now.ToString(value);
            }
        }


        [Browsable(false)]
        [XmlElement(Order = 12)]
        [RefreshProperties(RefreshProperties.All)]
        public FieldDataSelectEnum FieldSelected
        {
            get => _fieldSelected;
            set
            {
                // There is no equality guard, so every assignment, even of the same value,
                // reapplies the Browsable flag for DateFormat and regenerates the text. The date
                // format is shown only for date fields, and RefreshProperties.All makes the grid
                // reread them.
                var b = value == FieldDataSelectEnum.CurrentDate;
                AttributeValueSettingHelper.SetAttributeValue<BrowsableAttribute>(GetType(), "DateFormat", "browsable", b);

                _fieldSelected = value;
                OnPropertyChanged("FieldSelected");
                // Values other than these two cases leave FieldData and IsConstant unchanged.
                switch (_fieldSelected)
                {
                    case FieldDataSelectEnum.CurrentDate:
                        // Clearing IsConstant lets a later switch to CurrentUser stamp the user
                        // again.
                        IsConstant = false;
                        FieldData = "DATE: " + DateTime.Now.ToString(DateFormat);
                        break;
                    case FieldDataSelectEnum.CurrentUser:
                        // The user is stamped only once. If GetInstance yields null, the text is
                        // just "Created by: ".
                        if (!IsConstant)
                        {
                            var manager =
                                ServiceLocator.Current.GetInstance<ICredentialManager>();
                            FieldData = "Created by: " + manager?.Username;
                            IsConstant = true;
                        }
                        break;
                }
            }
        }

        [Browsable(false)]
        [XmlIgnore]
        public FontWeight FontWeight
        {
            get => _fontWeight;
            set
            {
                if (_fontWeight == value) return;
                _fontWeight = value;
                OnPropertyChanged("FontWeight");
            }
        }

        [Category("Text")]
        [DisplayName("Bold")]
        [XmlElement(Order = 15)]
        public bool IsBold
        {
            get => _isBold;
            set
            {
                if (_isBold == value) return;
                _isBold = value;
                // FontWeights.Regular and Normal are the same weight, 400, so clearing bold
                // returns to the constructor's weight. FontWeight itself is not saved and is
                // rebuilt from IsBold on load.
                FontWeight = _isBold ? FontWeights.Bold : FontWeights.Regular;
                OnPropertyChanged("IsBold");
            }
        }

        [Category("Text")]
        [DisplayName("Italic")]
        [XmlElement(Order = 16)]
        public bool IsItalic
        {
            get => _isItalic;
            set
            {
                if (_isItalic == value) return;
                _isItalic = value;
                // FontStyle is not saved either; it is rebuilt from IsItalic when the XML is read.
                FontStyle = _isItalic ? FontStyles.Italic : FontStyles.Normal;

                OnPropertyChanged("IsItalic");
            }
        }

        [Browsable(false)]
        [XmlIgnore]
        public FontStyle FontStyle
        {
            get => _fontStyle;
            set
            {
                if (_fontStyle == value) return;
                _fontStyle = value;
                OnPropertyChanged("FontStyle");
            }
        }
    }
}
