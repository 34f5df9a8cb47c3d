/*
 * Text box element of the report layout, holding the text, font and colors edited in the property
 * grid. Font family, foreground and background exist both as WPF objects for the grid and as
 * strings for XML. Each pair of setters assigns the other and stops at the first equality check
 * that sees no change. IsBold and IsItalic are the serialized switches, and their setters derive
 * FontWeight and FontStyle, which are not written to XML.
 */
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;
using Dalveno.EcoConnect.EcoConnectFoundation;
using Color = System.Windows.Media.Color;

namespace Dalveno.EcoConnect3.ECModReportManager.Model;

/// <summary>
/// Class uses to hold informations of user input text in the document view.
/// </summary>
[System.ComponentModel.DisplayName("Text")]
[XmlRoot(ElementName = "TextModel")]
public sealed class TextModel : BaseModel
{
    /// <summary>
    /// Font family and foreground go through their setters, so their strings are filled. Bold,
    /// italic and background are set on the fields, so BackgroundInString stays null, and
    /// FontWeight and FontStyle keep their struct defaults until IsBold or IsItalic changes.
    /// </summary>
    public TextModel()
    {
        Width = 400;
        Height = 100;
        MinHeight = 20;
        MinWidth = 40;
        FontFamily = new FontFamily("Segoe UI");
        FontSize = 12;
        Foreground = Colors.Black;
        _isItalic = false;
        _isBold = false;
        _background = Colors.Transparent;
    }
    
    #region Private Fields
    private string _content;

    /// <summary>
    /// NonSerialized keeps these WPF values out of binary serialization, and XmlIgnore on their
    /// properties keeps them out of XML, where only the string forms travel.
    /// </summary>
    [NonSerialized] 
    private FontFamily _fontFamily;

    [NonSerialized] 
    private FontWeight _fontWeight;

    [NonSerialized] 
    private Color _foreground;

    [NonSerialized] 
    private Color _background;
    
    [NonSerialized] 
    private FontStyle _fontStyle;

    private string _fontFamilyInString;
    private string _foregroundInString;
    private string _backgroundInString;

    private int _fontSize;
    private bool _isBold;
    private bool _isItalic;
    #endregion

    #region Public Properties
    
    [System.ComponentModel.Browsable(false)]
    [XmlElement(Order = 8)]
    public string Content
    {
        get => _content;
        set
        {
            if (_content == value) return;
            _content = value;
            OnPropertyChanged();
            // IsEmptyContent is computed from Content, so its change is raised here too.
            OnPropertyChanged(nameof(IsEmptyContent));
        }
    }

    [System.ComponentModel.Browsable(false)]
    [XmlIgnore]
    public bool IsEmptyContent => string.IsNullOrEmpty(Content);

    
    [System.ComponentModel.Category("Text")]
    [System.ComponentModel.DisplayName("Font Family")]
    [XmlIgnore]
    public FontFamily FontFamily
    {
        get => _fontFamily;
        set
        {
            if (Equals(_fontFamily, value)) return;

            _fontFamily = value;
            // A family built from a string by FontFamilyInString comes back through this setter;
            // the loop ends at whichever setter first sees an unchanged value.
            FontFamilyInString = _fontFamily.ToString();

            OnPropertyChanged();
        }
    }

    [System.ComponentModel.Browsable(false)]
    [XmlElement(ElementName = "FontFamily", Order = 9)]
    public string FontFamilyInString
    {
        get => _fontFamilyInString;
        set
        {
            if (_fontFamilyInString == value) return;
            _fontFamilyInString = value;

            FontFamily = new FontFamily(_fontFamilyInString);
            
            OnPropertyChanged();
        }
    }

    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("Text")]
    [System.ComponentModel.DisplayName("Font Weight")]
    [XmlIgnore]
    public FontWeight FontWeight
    {
        get => _fontWeight;
        set
        {
            if (Equals(_fontWeight, value)) return;
            _fontWeight = value;
            OnPropertyChanged();
        }
    }

    [System.ComponentModel.Category("Text")]
    [System.ComponentModel.DisplayName("Foreground")]
    [XmlIgnore]
    public Color Foreground
    {
        get => _foreground;
        set
        {
            if (_foreground == value) return;
            _foreground = value;
            OnPropertyChanged();
            ForegroundInString = _foreground.ConvertToString();
        }
    }

    /// <summary>
    /// The element name is Foregound as written here, and stored XML must use exactly that name to
    /// restore the foreground.
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    [XmlElement(ElementName = "Foregound", Order = 10)]
    public string ForegroundInString
    {
        get => _foregroundInString;
        set
        {
            if (_foregroundInString == value) return;
            _foregroundInString = value;

            // This setter raises no change event for ForegroundInString itself; the Foreground
            // setter raises one for Foreground.
            Foreground = _foregroundInString.ConvertToColor();
        }
    }

    [System.ComponentModel.Category("Text")]
    [System.ComponentModel.DisplayName("Background")]
    [XmlIgnore]
    public Color Background
    {
        get => _background;
        set
        {
            if (_background == value) return;
            _background = value;
            OnPropertyChanged();
            BackgroundInString = _background.ConvertToString();
        }
    }

    /// <summary>
    /// Background is written last, at position 14; when the element is absent, loading keeps the
    /// Transparent set in the constructor.
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    [XmlElement(ElementName = "Background", Order = 14)]
    public string BackgroundInString
    {
        get => _backgroundInString;
        set
        {
            if (_backgroundInString == value) return;
            _backgroundInString = value;
            OnPropertyChanged();

            Background = _backgroundInString.ConvertToColor();
        }
    }

    [System.ComponentModel.Category("Text")]
    [System.ComponentModel.DisplayName("Font Size")]
    [XmlElement(Order = 11)]
    public int FontSize
    {
        get => _fontSize;
        set
        {
            if (_fontSize == value) return;
            _fontSize = value;
            OnPropertyChanged();
        }
    }

    [System.ComponentModel.Category("Text")]
    [System.ComponentModel.DisplayName("Bold")]
    [XmlElement(Order = 12)]
    public bool IsBold
    {
        get => _isBold;
        set
        {
            if (_isBold == value) return;
            _isBold = value;
            // Trace: IsBold = true sets FontWeight to Bold. Loading IsBold false from XML matches
            // the field's false and returns, so FontWeight is not touched.
            FontWeight = _isBold ? FontWeights.Bold : FontWeights.Regular;

            OnPropertyChanged();
        }
    }

    [System.ComponentModel.Category("Text")]
    [System.ComponentModel.DisplayName("Italic")]
    [XmlElement(Order = 13)]
    public bool IsItalic
    {
        get => _isItalic;
        set
        {
            if (_isItalic == value) return;
            _isItalic = value;
            // Same pattern as IsBold: FontStyle follows IsItalic and is rebuilt from it on load.
            FontStyle = _isItalic ? FontStyles.Italic : FontStyles.Normal;

            OnPropertyChanged();
        }
    }

    [System.ComponentModel.Browsable(false)]
    [XmlIgnore]
    public FontStyle FontStyle
    {
        get => _fontStyle;
        set
        {
            if (_fontStyle == value) return;
            _fontStyle = value;

            OnPropertyChanged();
        }
    }
    #endregion
}
