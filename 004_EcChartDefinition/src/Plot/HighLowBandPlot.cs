/*
 * Holds the settings for a plot of up to five numeric lines (high, low, median, outer high, outer
 * low) plus shade and fill colours, shown in a property grid and saved as XML attributes. Each
 * colour is kept twice: a string form that the XML serializer reads and writes, and a Color form
 * that the grid edits, and each setter pushes its value into the other. Data source objects are
 * attached at run time and are not saved; only their string keys are, and GetDataSourceKeys
 * reports which keys are in use. BackupData snapshots the editable settings so that Rollback can
 * restore them, so BackupData must run before Rollback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;
using System.Xml.Serialization;
using EcChartDefinition.DataSource;
using EcChartDefinition.Resources;
using Dalveno.EcoConnect.EcoConnectFoundation;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace EcChartDefinition.Plot
{
  /// <summary>
  /// [Serializable] lets binary serialization copy the fields, while the XmlRoot and XmlAttribute
  /// attributes drive XmlSerializer through the public properties. The two paths keep different
  /// members, since the Color and data source fields are [NonSerialized] and the Color properties
  /// are [XmlIgnore].
  /// </summary>
  [Serializable]
  [XmlRoot(ElementName = "HighLowBandPlot")]
  [DisplayName("Hi-Lo Band Plot")]
  public class HighLowBandPlot : NumericPlot
  {
    /// <summary>
    /// Starts in step with _shadeColorInString, because both come from the same default string, so
    /// the shade pair agrees before any setter runs. It is declared apart from its pair and is left
    /// out of binary serialization.
    /// </summary>
    [NonSerialized] private Color _shadeColor = PlotDefaultValue.ShadeColorInString.ConvertToColor();

    #region Attributes

    /// <summary>
    /// Category, DisplayName and PropertyOrder place each visible setting in the property grid;
    /// orders 1 to 25 give the Plot category its sequence.
    /// </summary>
    [Category("Plot")]
    [DisplayName("High Label")]
    [PropertyOrder(1)]
    [XmlAttribute(AttributeName = "HighLabel")]
    public string HighLabel { get; set; }


    /// <summary>
    /// Names the data source for the high line. It is hidden from the grid but saved, so it
    /// survives a save and load while HighLineDataSource does not. GetDataSourceKeys always returns
    /// it, even when it is null.
    /// </summary>
    [Browsable(false)]
    [XmlAttribute(AttributeName = "HighDataSourceKey")]
    public string HighDataSourceKey { get; set; }

    /// <summary>
    /// String backing for the high line colour, which is the form written to XML. It starts at the
    /// white default, matching _highLineColor below.
    /// </summary>
    private string _highLineColorInString = PlotDefaultValue.WhiteColorInString;

    /// <summary>
    /// Hidden from the grid; XmlSerializer reads and writes the colour only through this string.
    /// </summary>
    [Browsable(false)]
    [XmlAttribute(AttributeName = "HighLineColour")]
    public string HighLineColour
    {
      get
      {
        return _highLineColorInString;
      }
      set
      {
        // The equality check ends the mutual calls between this setter and HighLineColourInColor:
        // once the string and the colour agree, the second setter returns without calling back.
        if (_highLineColorInString == value)
        {
          return;
        }

        _highLineColorInString = value;
        // Setting the string, for example during XML load, keeps the Color in step. ConvertToColor
        // parses the text, then the Color setter writes back ConvertToString of that colour, which
        // is stored only if it differs from the text just assigned.
        HighLineColourInColor = _highLineColorInString.ConvertToColor();
      }
    }

    /// <summary>
    /// Left out of binary serialization; its value is rebuilt from the string whenever the string
    /// is set.
    /// </summary>
    [NonSerialized]
    private Color _highLineColor = PlotDefaultValue.WhiteColor;

    /// <summary>
    /// Grid-facing form of the high line colour; [XmlIgnore] keeps it out of XML, so only
    /// HighLineColour is saved.
    /// </summary>
    [Category("Plot")]
    [DisplayName("High Line Colour")]
    [PropertyOrder(2)]
    [XmlIgnore]
    public Color HighLineColourInColor
    {
      get { return _highLineColor; }
      set
      {
        if (_highLineColor == value)
        {
          return;
        }
        _highLineColor = value;
        // Editing the colour in the grid reaches the saved string only through this call; without
        // it the change would not appear in the XML.
        HighLineColour = _highLineColor.ConvertToString();
      }
    }


    [Category("Plot")]
    [DisplayName("High Line Thickness")]
    [PropertyOrder(3)]
    [XmlAttribute(AttributeName = "HighLineThickness")]
    public long HighLineThickness { get; set; }

    [Category("Plot")]
    [DisplayName("High Line Type")]
    [PropertyOrder(4)]
    [XmlAttribute(AttributeName = "HighLineType")]
    public LineStyleType HighLineType { get; set; }

    [Category("Plot")]
    [DisplayName("Low Label")]
    [PropertyOrder(5)]
    [XmlAttribute(AttributeName = "LowLabel")]
    public string LowLabel { get; set; }

    [Browsable(false)]
    [XmlAttribute(AttributeName = "LowDataSourceKey")]
    public string LowDataSourceKey { get; set; }

    private string _lowLineColorInString = PlotDefaultValue.WhiteColorInString;

    [Browsable(false)]
    [XmlAttribute(AttributeName = "LowLineColour")]
    public string LowLineColour
    {
      get
      {
        return _lowLineColorInString;
      }
      set
      {
        if (_lowLineColorInString == value)
        {
          return;
        }
        _lowLineColorInString = value;
        LowLineColourInColor = _lowLineColorInString.ConvertToColor();
      }
    }

    [NonSerialized]
    private Color _lowLineColor = PlotDefaultValue.WhiteColor;

    [Category("Plot")]
    [DisplayName("Low Line Colour")]
    [PropertyOrder(6)]
    [XmlIgnore]
    public Color LowLineColourInColor
    {
      get { return _lowLineColor; }
      set
      {
        if (_lowLineColor == value)
        {
          return;
        }
        _lowLineColor = value;
        LowLineColour = _lowLineColor.ConvertToString();
      }
    }

    [Category("Plot")]
    [DisplayName("Low Line Thickness")]
    [PropertyOrder(7)]
    [XmlAttribute(AttributeName = "LowLineThickness")]
    public long LowLineThickness { get; set; }

    [Category("Plot")]
    [DisplayName("Low Line Type")]
    [PropertyOrder(8)]
    [XmlAttribute(AttributeName = "LowLineType")]
    public LineStyleType LowLineType { get; set; }

    [Category("Plot")]
    [DisplayName("Median Label")]
    [PropertyOrder(9)]
    [XmlAttribute(AttributeName = "MedianLabel")]
    public string MedianLabel { get; set; }

    /// <summary>
    /// As with the outer keys, GetDataSourceKeys returns this key only when MedianLineDataSource is
    /// non-null.
    /// </summary>
    [Browsable(false)]
    [XmlAttribute(AttributeName = "MedianDataSourceKey")]
    public string MedianDataSourceKey { get; set; }

    private string _medianLineColorInString = PlotDefaultValue.WhiteColorInString;

    [Browsable(false)]
    [XmlAttribute(AttributeName = "MedianLineColour")]
    public string MedianLineColour
    {
      get
      {
        return _medianLineColorInString;
      }
      set
      {
        if (_medianLineColorInString == value)
        {
          return;
        }
        _medianLineColorInString = value;
        MedianLineColourInColor = _medianLineColorInString.ConvertToColor();
      }
    }

    [NonSerialized]
    private Color _medianLineColor = PlotDefaultValue.WhiteColor;

    [Category("Plot")]
    [DisplayName("Median Line Colour")]
    [PropertyOrder(10)]
    [XmlIgnore]
    public Color MedianLineColourInColor
    {
      get { return _medianLineColor; }
      set
      {
        if (_medianLineColor == value)
        {
          return;
        }
        _medianLineColor = value;
        MedianLineColour = _medianLineColor.ConvertToString();
      }
    }

    [Category("Plot")]
    [DisplayName("Median Line Thickness")]
    [PropertyOrder(11)]
    [XmlAttribute(AttributeName = "MedianLineThickness")]
    public long MedianLineThickness { get; set; }

    [Category("Plot")]
    [DisplayName("Median Line Type")]
    [PropertyOrder(12)]
    [XmlAttribute(AttributeName = "MedianLineType")]
    public LineStyleType MedianLineType { get; set; }

    [Category("Plot")]
    [DisplayName("Outer Hi Label")]
    [PropertyOrder(13)]
    [XmlAttribute(AttributeName = "OuterHighLabel")]
    public string OuterHighLabel { get; set; }

    /// <summary>
    /// For the outer high line the Color property comes before its string property. The XML
    /// attribute is named OuterHighLineColour while the property is OuterHighLineColor, and XML
    /// matches on the attribute name.
    /// </summary>
    private string _outerHighLineColorInString = PlotDefaultValue.WhiteColorInString;

    /// <summary>
    /// Uses the same two-way link as the other colour pairs: setting the Color writes
    /// OuterHighLineColor, whose setter converts back and stops once both forms agree.
    /// </summary>
    [Category("Plot")]
    [DisplayName("Outer High Line Colour")]
    [PropertyOrder(14)]
    [XmlIgnore]
    public Color OuterHighLineColourInColor
    {
      get
      {
        return _outerHighLineColor;
      }
      set
      {
        if (_outerHighLineColor == value)
        {
          return;
        }
        _outerHighLineColor = value;
        OuterHighLineColor = _outerHighLineColor.ConvertToString();
      }
    }

    [Browsable(false)]
    [XmlAttribute(AttributeName = "OuterHighLineColour")]
    public string OuterHighLineColor
    {
      get
      {
        return _outerHighLineColorInString;
      }
      set
      {
        if (_outerHighLineColorInString == value)
        {
          return;
        }
        _outerHighLineColorInString = value;
        OuterHighLineColourInColor = _outerHighLineColorInString.ConvertToColor();
      }
    }

    [NonSerialized]
    private Color _outerHighLineColor = PlotDefaultValue.WhiteColor;

    [Category("Plot")]
    [DisplayName("Outer Hi Line Thickness")]
    [PropertyOrder(15)]
    [XmlAttribute(AttributeName = "OuterHighLineThickness")]
    public long OuterHighLineThickness { get; set; }

    [Category("Plot")]
    [DisplayName("Outer Hi Line Type")]
    [PropertyOrder(16)]
    [XmlAttribute(AttributeName = "OuterHighLineType")]
    public LineStyleType OuterHighLineType { get; set; }

    private string _outerLowLineColorInString = PlotDefaultValue.WhiteColorInString;

    [Browsable(false)]
    [XmlAttribute(AttributeName = "OuterLowLineColour")]
    public string OuterLowLineColor
    {
      get
      {
        return _outerLowLineColorInString;
      }
      set
      {
        if (_outerLowLineColorInString == value)
        {
          return;
        }
        _outerLowLineColorInString = value;
        // This setter writes the Color field directly instead of going through
        // OuterLowLineColourInColor, so it never calls back into the Color setter.
        // OuterLowLineColourInColor, in turn, does call this setter.
        _outerLowLineColor = _outerLowLineColorInString.ConvertToColor();
      }
    }

    /// <summary>
    /// The outer keys are saved like the others, but GetDataSourceKeys reports them only when their
    /// data source objects are set.
    /// </summary>
    [Browsable(false)]
    [XmlAttribute(AttributeName = "OuterHighDataSourceKey")]
    public string OuterHighDataSourceKey { get; set; }

    [Browsable(false)]
    [XmlAttribute(AttributeName = "OuterLowDataSourceKey")]
    public string OuterLowDataSourceKey { get; set; }

    [Category("Plot")]
    [DisplayName("Outer Low Label")]
    [PropertyOrder(17)]
    [XmlAttribute(AttributeName = "OuterLowLabel")]
    public string OuterLowLabel { get; set; }

    [NonSerialized]
    private Color _outerLowLineColor = PlotDefaultValue.WhiteColor;

    [Category("Plot")]
    [DisplayName("Outer Low Line Colour")]
    [PropertyOrder(18)]
    [XmlIgnore]
    public Color OuterLowLineColourInColor
    {
      get
      {
        return _outerLowLineColor;
      }
      set
      {
        if (_outerLowLineColor == value)
        {
          return;
        }
        _outerLowLineColor = value;
        OuterLowLineColor = _outerLowLineColor.ConvertToString();
      }
    }

    [Category("Plot")]
    [DisplayName("Outer Lo Line Thickness")]
    [PropertyOrder(19)]
    [XmlAttribute(AttributeName = "OuterLowLineThickness")]
    public long OuterLowLineThickness { get; set; }

    [Category("Plot")]
    [DisplayName("Outer Lo Line Type")]
    [PropertyOrder(20)]
    [XmlAttribute(AttributeName = "OuterLowLineType")]
    public LineStyleType OuterLowLineType { get; set; }

    /// <summary>
    /// Uses the same default string as the _shadeColor initializer, so the shade pair starts out
    /// consistent.
    /// </summary>
    private string _shadeColorInString = PlotDefaultValue.ShadeColorInString;

    [Browsable(false)]
    [XmlAttribute(AttributeName = "ShadeColour")]
    public string ShadeColour
    {
      get
      {
        return _shadeColorInString;
      }
      set
      {
        if (_shadeColorInString == value)
        {
          return;
        }
        _shadeColorInString = value;
        ShadeColourInColor = _shadeColorInString.ConvertToColor();
      }
    }
    /// <summary>
    /// Shade colour for the grid. It follows the line colour pattern, writing ShadeColour so that
    /// the change reaches XML.
    /// </summary>
    [Category("Plot")]
    [DisplayName("Shade Colour")]
    [PropertyOrder(21)]
    [XmlIgnore]
    public Color ShadeColourInColor
    {
      get { return _shadeColor; }
      set
      {
        if (_shadeColor == value)
        {
          return;
        }
        _shadeColor = value;
        ShadeColour = _shadeColor.ConvertToString();
      }
    }

    /// <summary>
    /// The four fill colours below default to a transparent string.
    /// </summary>
    private string _innerHighColorInString = PlotDefaultValue.TransparentColorInString;

    /// <summary>
    /// The XML attribute name is spelled InnterHighColor, and likewise InnterLowColor below, and
    /// must stay as written. Reading and writing match on it, so changing it would stop existing
    /// documents from supplying this value.
    /// </summary>
    [Browsable(false)]
    [XmlAttribute(AttributeName = "InnterHighColor")]
    public string InnerHighColor
    {
      get
      {
        return _innerHighColorInString;
      }
      set
      {
        if (_innerHighColorInString == value)
        {
          return;
        }
        _innerHighColorInString = value;
        InnerHighColorInColor = _innerHighColorInString.ConvertToColor();
      }
    }
    /// <summary>
    /// Unlike the line colour fields, this one has no initializer, so it starts as default(Color)
    /// rather than from the transparent string above. It follows the string once either property is
    /// set; _innerLoColor, _outerHiColor and _outerLoColor behave the same way.
    /// </summary>
    [NonSerialized]
    private Color _innerHiColor;
    [Category("Plot")]
    [DisplayName("Inner Hi Colour")]
    [PropertyOrder(22)]
    [XmlIgnore]
    public Color InnerHighColorInColor
    {
      get { return _innerHiColor; }
      set
      {
        if (_innerHiColor == value)
        {
          return;
        }
        _innerHiColor = value;
        InnerHighColor = _innerHiColor.ConvertToString();
      }
    }

    private string _innerLowColorInString = PlotDefaultValue.TransparentColorInString;

    [Browsable(false)]
    [XmlAttribute(AttributeName = "InnterLowColor")]
    public string InnerLowColor
    {
      get
      {
        return _innerLowColorInString;
      }
      set
      {
        if (_innerLowColorInString == value)
        {
          return;
        }
        _innerLowColorInString = value;
        InnerLowColorInColor = _innerLowColorInString.ConvertToColor();
      }
    }
    [NonSerialized]
    private Color _innerLoColor;
    [Category("Plot")]
    [DisplayName("Inner Lo Colour")]
    [PropertyOrder(23)]
    [XmlIgnore]
    public Color InnerLowColorInColor
    {
      get { return _innerLoColor; }
      set
      {
        if (_innerLoColor == value)
        {
          return;
        }
        _innerLoColor = value;
        InnerLowColor = _innerLoColor.ConvertToString();
      }
    }

    /// <summary>
    /// The outer fill colours follow the same pattern as the inner ones, with attribute names that
    /// match their property names.
    /// </summary>
    private string _outerHighColorInString = PlotDefaultValue.TransparentColorInString;

    [Browsable(false)]
    [XmlAttribute(AttributeName = "OuterHighColor")]
    public string OuterHighColor
    {
      get
      {
        return _outerHighColorInString;
      }
      set
      {
        if (_outerHighColorInString == value)
        {
          return;
        }
        _outerHighColorInString = value;
        OuterHighColorInColor = _outerHighColorInString.ConvertToColor();
      }
    }
    [NonSerialized]
    private Color _outerHiColor;
    [Category("Plot")]
    [DisplayName("Outer Hi Colour")]
    [PropertyOrder(24)]
    [XmlIgnore]
    public Color OuterHighColorInColor
    {
      get { return _outerHiColor; }
      set
      {
        if (_outerHiColor == value)
        {
          return;
        }
        _outerHiColor = value;
        OuterHighColor = _outerHiColor.ConvertToString();
      }
    }

    private string _outerLowColorInString = PlotDefaultValue.TransparentColorInString;

    [Browsable(false)]
    [XmlAttribute(AttributeName = "OuterLowColor")]
    public string OuterLowColor
    {
      get
      {
        return _outerLowColorInString;
      }
      set
      {
        if (_outerLowColorInString == value)
        {
          return;
        }
        _outerLowColorInString = value;
        OuterLowColorInColor = _outerLowColorInString.ConvertToColor();
      }
    }
    [NonSerialized]
    private Color _outerLoColor;
    [Category("Plot")]
    [DisplayName("Outer Lo Colour")]
    [PropertyOrder(25)]
    [XmlIgnore]
    public Color OuterLowColorInColor
    {
      get { return _outerLoColor; }
      set
      {
        if (_outerLoColor == value)
        {
          return;
        }
        _outerLoColor = value;
        OuterLowColor = _outerLoColor.ConvertToString();
      }
    }

    /// <summary>
    /// Hidden from the grid despite its category and order, yet still saved as an XML attribute.
    /// BackupData and Rollback neither capture nor restore it.
    /// </summary>
    [Browsable(false)]
    [Category("Developer Settings")]
    [DisplayName("Accumulate Values")]
    [PropertyOrder(1)]
    [XmlAttribute(AttributeName = "AccumulateValues")]
    public Boolean AccumulateValues { get; set; }


    /// <summary>
    /// Run-time data source objects are hidden, [XmlIgnore] and backed by [NonSerialized] fields,
    /// so neither serializer keeps them and they are unset after loading until assigned again. The
    /// setters store the reference without checks, and null is accepted.
    /// </summary>
    [Category("Developer Settings")]
    [DisplayName("High DataSource")]
    [PropertyOrder(2)]
    [XmlIgnore]
    [Browsable(false)]
    [ExpandableObject]
    public MintakaDataSource HighLineDataSource
    {
      get
      {
        return _highDataSource;
      }
      set
      {
        _highDataSource = value;
      }
    }

    [Category("Developer Settings")]
    [DisplayName("Low DataSource")]
    [PropertyOrder(3)]
    [XmlIgnore]
    [Browsable(false)]
    [ExpandableObject]
    public MintakaDataSource LowLineDataSource
    {
      get
      {
        return _lowDataSource;
      }
      set
      {
        _lowDataSource = value;
      }
    }

    [Category("Developer Settings")]
    [DisplayName("Median DataSource")]
    [PropertyOrder(4)]
    [XmlIgnore]
    [Browsable(false)]
    [ExpandableObject]
    public MintakaDataSource MedianLineDataSource
    {
      get
      {
        return _medianDataSource;
      }
      set
      {
        _medianDataSource = value;
      }
    }

    [Category("Developer Settings")]
    [DisplayName("Outer High DataSource")]
    [PropertyOrder(5)]
    [XmlIgnore]
    [Browsable(false)]
    [ExpandableObject]
    public MintakaDataSource OuterHighLineDataSource
    {
      get
      {
        return _outerHighDataSource;
      }
      set
      {
        _outerHighDataSource = value;
      }
    }

    [Category("Developer Settings")]
    [DisplayName("Outer Low DataSource")]
    [PropertyOrder(6)]
    [XmlIgnore]
    [Browsable(false)]
    [ExpandableObject]
    public MintakaDataSource OuterLowLineDataSource
    {
      get
      {
        return _outerLowDataSource;
      }
      set
      {
        _outerLowDataSource = value;
      }
    }
    #endregion

    [NonSerialized]
    private MintakaDataSource _highDataSource;

    [NonSerialized]
    private MintakaDataSource _lowDataSource;

    [NonSerialized]
    private MintakaDataSource _medianDataSource;

    [NonSerialized]
    private MintakaDataSource _outerHighDataSource;

    [NonSerialized]
    private MintakaDataSource _outerLowDataSource;

    /// <summary>
    /// Snapshot fields that BackupData fills and Rollback reads. They hold type defaults (null
    /// labels, zero thickness, default colours) until BackupData first runs, so a Rollback without
    /// a prior BackupData would write those defaults into the plot.
    /// </summary>
    private Color _highLineColorBackup;

    private Color _lowLineColorBackup;

    private Color _shadeColorBackup;

    private Color _medianLineColorBackup;

    private String _highLabelBackup;

    private String _lowLabelBackup;

    private String _medianLabelBackup;

    private long _lowLineThicknessBackup;

    private long _highLineThicknessBackup;

    private long _medianLineThicknessBackup;

    private LineStyleType _lowLineTypeBackup;

    private LineStyleType _highLineTypeBackup;

    private LineStyleType _medianLineTypeBackup;

    private Color _innerHiColorBackup;

    private Color _innerLoColorBackup;

    private Color _outerHiColorBackup;

    private Color _outerLoColorBackup;

    private Color _outerHighLineColorBackup;

    private Color _outerLowLineColorBackup;

    private String _outerHighLabelBackup;

    private String _outerLowLabelBackup;

    private long _outerLowLineThicknessBackup;

    private long _outerHighLineThicknessBackup;

    private LineStyleType _outLowLineTypeBackup;

    private LineStyleType _outerHighLineTypeBackup;

    /// <summary>
    /// Builds the list of data source keys the plot needs: high and low always, in that order, then
    /// median, outer high and outer low, each only when its data source object is non-null.
    /// </summary>
    public override List<String> GetDataSourceKeys()
    {
      // The high and low keys are added unconditionally, so the list has at least two entries even
      // when those keys are null.
      List<String> keys = new List<String>
      {
        HighDataSourceKey,LowDataSourceKey
      };

      // The test is on the attached data source, not on the key string, so a saved
      // MedianDataSourceKey is left out while MedianLineDataSource is null. Example: with only the
      // median and outer low sources attached, the result is High, Low, Median, OuterLow.
      if (MedianLineDataSource != null)
      {
        keys.Add(MedianDataSourceKey);
      }

      if (OuterHighLineDataSource != null)
      {
        keys.Add(OuterHighDataSourceKey);
      }

      if (OuterLowLineDataSource != null)
      {
        keys.Add(OuterLowDataSourceKey);
      }

      return keys;
    }

    /// <summary>
    /// Copies the base class state and every grid-editable label, line colour, thickness, type and
    /// fill colour into the backup fields. Data sources, their keys and AccumulateValues are not
    /// captured.
    /// </summary>
    public override void BackupData()
    {
      base.BackupData();
      _highLabelBackup = HighLabel;
      _lowLabelBackup = LowLabel;
      _medianLabelBackup = MedianLabel;

      // Colours are captured in Color form. On Rollback their setters regenerate the matching
      // strings, so the string fields need no backups of their own.
      _highLineColorBackup = HighLineColourInColor;
      _lowLineColorBackup = LowLineColourInColor;
      _medianLineColorBackup = MedianLineColourInColor;
      _shadeColorBackup = ShadeColourInColor;

      _highLineThicknessBackup = HighLineThickness;
      _lowLineThicknessBackup = LowLineThickness;
      _medianLineThicknessBackup = MedianLineThickness;

      _highLineTypeBackup = HighLineType;
      _lowLineTypeBackup = LowLineType;
      _medianLineTypeBackup = MedianLineType;

      _innerHiColorBackup = InnerHighColorInColor;
      _innerLoColorBackup = InnerLowColorInColor;
      _outerHiColorBackup = OuterHighColorInColor;
      _outerLoColorBackup = OuterLowColorInColor;

      _outerHighLineColorBackup = OuterHighLineColourInColor;
      _outerLowLineColorBackup = OuterLowLineColourInColor;
      _outerHighLabelBackup = OuterHighLabel;
      _outerLowLabelBackup = OuterLowLabel;
      _outerLowLineThicknessBackup = OuterLowLineThickness;
      _outerHighLineThicknessBackup = OuterHighLineThickness;
      _outLowLineTypeBackup = OuterLowLineType;
      _outerHighLineTypeBackup = OuterHighLineType;
    }

    /// <summary>
    /// Restores what BackupData captured, base class first. Each colour is assigned through its
    /// Color property so the saved string form is updated too; a value equal to the current one is
    /// skipped by the setter's equality check.
    /// </summary>
    public override void Rollback()
    {
      base.Rollback();
      HighLineColourInColor = _highLineColorBackup;
      LowLineColourInColor = _lowLineColorBackup;
      MedianLineColourInColor = _medianLineColorBackup;

      LowLabel = _lowLabelBackup;
      HighLabel = _highLabelBackup;
      MedianLabel = _medianLabelBackup;
      ShadeColourInColor = _shadeColorBackup;

      HighLineThickness = _highLineThicknessBackup;
      LowLineThickness = _lowLineThicknessBackup;
      MedianLineThickness = _medianLineThicknessBackup;

      HighLineType = _highLineTypeBackup;
      LowLineType = _lowLineTypeBackup;
      MedianLineType = _medianLineTypeBackup;

      OuterHighLineColourInColor = _outerHighLineColorBackup;
      OuterLowLineColourInColor = _outerLowLineColorBackup;
      OuterHighLabel = _outerHighLabelBackup;
      OuterLowLabel = _outerLowLabelBackup;
      OuterLowLineThickness = _outerLowLineThicknessBackup;
      OuterHighLineThickness = _outerHighLineThicknessBackup;
      OuterLowLineType = _outLowLineTypeBackup;
      OuterHighLineType = _outerHighLineTypeBackup;

      // Fill colours are restored last. The order of these assignments does not matter, because no
      // setter here touches another pair's fields.
      InnerHighColorInColor = _innerHiColorBackup;
      InnerLowColorInColor = _innerLoColorBackup;
      OuterHighColorInColor = _outerHiColorBackup;
      OuterLowColorInColor = _outerLoColorBackup;
    }
  }
}
