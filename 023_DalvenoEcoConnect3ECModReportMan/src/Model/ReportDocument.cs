/*
 * One report page, holding the models placed on it plus page size, orientation and margin for the
 * property grid. Size, orientation, margin and the size list live in static fields, so all pages
 * share them and a change on one page shows on every page. SizeSelection picks an entry from the
 * size list and calls SetSize, which fills Width and Height by Orientation. In Custom mode, typed
 * sizes are written back into the Custom entry. Each instance copies the shared values when built
 * so that Rollback can restore them.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Xml.Serialization;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace Dalveno.EcoConnect3.ECModReportManager.Model;

[Serializable]
[XmlRoot(ElementName = "ReportDocument")]
[DisplayName("Report Document")]
public class ReportDocument : NotifyPropertyChanged
{
    #region Fields

    /// <summary>
    /// Static, so every page reads and writes the same size and margin; null means no value has
    /// been set yet.
    /// </summary>
    private static float? _width;
    private static float? _height;

    private static Thickness? _margin;

    /// <summary>
    /// Per-instance copies of the shared values, taken in the constructor and read only by
    /// Rollback.
    /// </summary>
    private readonly float? _widthRollback;
    private readonly float? _heightRollback;
    private readonly Thickness? _marginRollback;

    private static ViewOrientation _orientation;
    private readonly ViewOrientation _orientationRollback;

    private static string _marginInString;

    private static List<DocumentSize> _availableDocumentSizes;

    private static DocumentSizeSelection? _sizeSelection;
    private readonly DocumentSizeSelection? _sizeSelectionRollback;

    #endregion
    
    /// <summary>
    /// While no margin or size has been set, a page gets a margin of 30 and A4; otherwise it keeps
    /// the shared values. Width and height are copied before SizeSelection runs, so on such a first
    /// page those copies are null. The size copy is taken afterwards and holds A4.
    /// </summary>
    public ReportDocument()
    {
        Models = [];
        Margin = _margin ?? new Thickness(30);

        _widthRollback = _width;
        _heightRollback = _height;
        _marginRollback = _margin;
        _orientationRollback = _orientation;
        
        ConstructDocumentSizes();

        SizeSelection = _sizeSelection ?? DocumentSizeSelection.A4;
        _sizeSelectionRollback = _sizeSelection;
    }
    
    [Browsable(false)]
    public int PageIndex { get; set; }

    /// <summary>
    /// Each XmlArrayItem maps an element name to a model type, so the mixed list of BaseModel
    /// subclasses round-trips through XML.
    /// </summary>
    [Browsable(false)]
    [XmlArrayItem("TextModel", typeof(TextModel))]
    [XmlArrayItem("ImageModel", typeof(ImageModel))]
    [XmlArrayItem("EcProductModel", typeof(EcProductModel))]
    [XmlArrayItem("MyEcProductModel", typeof(MyEcProductModel))]
    [XmlArrayItem("FieldDataModel", typeof(FieldDataModel))]
    [XmlArrayItem("LineModel", typeof(LineModel))]
    [XmlArrayItem("RectangleModel", typeof(RectangleModel))]
    [XmlArrayItem("BaseModels", typeof(BaseModel))]
    [XmlArray(ElementName = "Models")]
    public ObservableCollection<BaseModel> Models { get; set; }
    
    [DisplayName("Document Size")]
    [PropertyOrder(1)]
    [RefreshProperties(RefreshProperties.All)]
    public DocumentSizeSelection SizeSelection
    {
        get => _sizeSelection.GetValueOrDefault();
        set
        {
            _sizeSelection = value;
            SelectedDocumentSize = _availableDocumentSizes.SingleOrDefault(n => n.Name.Equals(value));

            OnPropertyChanged();
            OnPropertyChanged(nameof(SelectedDocumentSize));

            SetSize();

            // isReadOnly is false only for Custom. It is passed with the field name isReadOnly so
            // the ReadOnlyAttribute declared on Width and Height follows the selection, and
            // RefreshProperties.All makes the grid re-read them.
            var isReadOnly = _sizeSelection != DocumentSizeSelection.Custom;

            AttributeValueSettingHelper.SetAttributeValue<ReadOnlyAttribute>(GetType(), nameof(Width), "isReadOnly",
                isReadOnly);

            AttributeValueSettingHelper.SetAttributeValue<ReadOnlyAttribute>(GetType(), nameof(Height), "isReadOnly",
                isReadOnly);
        }
    }

    [Browsable(false)]
    [XmlIgnore]
    public DocumentSize SelectedDocumentSize { get; set; }
    
    [ReadOnly(true)]
    [PropertyOrder(2)]
    public float Width
    {
        get => _width ?? SelectedDocumentSize.DefaultShortSize;
        set
        {
            if (Equals(_width, value)) return;
            _width = value;

            OnPropertyChanged();

            // Custom example: in portrait, Width = 500 stores 500 as the Custom entry's short
            // side; switching to landscape then runs SetSize, which puts 500 into Height.
            if (SizeSelection != DocumentSizeSelection.Custom) return;

            var size = _availableDocumentSizes.SingleOrDefault(r => r.Name == SizeSelection);

            if (size == null) return;

            if (Orientation == ViewOrientation.Portrait)
            {
                size.DefaultShortSize = value;
            }
            else
            {
                size.DefaultLongSize = value;
            }
        }
    }

    [ReadOnly(true)]
    [PropertyOrder(3)]
    public float Height
    {
        get => _height ?? SelectedDocumentSize.DefaultLongSize;
        set
        {
            if (Equals(_height, value)) return;
            _height = value;

            OnPropertyChanged();

            if (SizeSelection != DocumentSizeSelection.Custom) return;

            var size = _availableDocumentSizes.SingleOrDefault(r => r.Name == SizeSelection);

            if (size == null) return;

            if (Orientation == ViewOrientation.Portrait)
            {
                size.DefaultLongSize = value;
            }
            else
            {
                size.DefaultShortSize = value;
            }
        }
    }

    [ExpandableObject]
    [XmlIgnore]
    [PropertyOrder(4)]
    public Thickness Margin
    {
        get => _margin ?? new Thickness();
        set
        {
            // The HasValue test lets the first assignment through even when it equals the zero
            // Thickness the getter falls back to.
            if (_margin.HasValue && _margin == value) return;
            _margin = value;
            MarginInString = _margin.ToString();
            OnPropertyChanged();
        }
    }

    [Browsable(false)]
    public string MarginInString
    {
        get => _marginInString;
        set
        {
            if (_marginInString == value) return;
            _marginInString = value;

            var thicknessConverter = new ThicknessConverter();
            // ThicknessConverter turns the string back into a Thickness, and the Margin setter
            // then sees an equal value and stops; since Margin is XmlIgnore, this string is what
            // XML carries.
            Margin = (Thickness)thicknessConverter.ConvertFromString(_marginInString);
            
            OnPropertyChanged();
        }
    }

    [PropertyOrder(5)]
    public ViewOrientation Orientation
    {
        get => _orientation;
        set
        {
            // There is no equality check, so every set, even to the same value, rewrites Width and
            // Height through SetSize.
            _orientation = value;
            
            SetSize();
            OnPropertyChanged();
        }
    }

    public void Rollback()
    {
        // Restores the shared values seen at construction, and a missing margin copy keeps the
        // current margin. Orientation and size are written straight to the fields, so no change
        // event is raised for them here.
        Margin = _marginRollback ?? Margin;
        _orientation = _orientationRollback;
        _sizeSelection = _sizeSelectionRollback;
        SelectedDocumentSize = _availableDocumentSizes.SingleOrDefault(n => n.Name.Equals(_sizeSelection));

        // With both size copies present they are applied as they are; otherwise SetSize recomputes
        // them from the restored size and orientation.
        if (_widthRollback.HasValue && _heightRollback.HasValue)
        {
            Width = _widthRollback.Value;
            Height = _heightRollback.Value;
        }
        else
        {
            SetSize();
        }
    }
    
    private void ConstructDocumentSizes()
    {
        if (_availableDocumentSizes != null) return;
        
        _availableDocumentSizes =
        [
            new DocumentSize
            {
                Name = DocumentSizeSelection.A3, DefaultLongSize = 1587, DefaultShortSize = 1123
            },
            new DocumentSize
            {
                Name = DocumentSizeSelection.A4, DefaultLongSize = 1123, DefaultShortSize = 794
            },
            new DocumentSize
            {
                Name = DocumentSizeSelection.Letter, DefaultLongSize = 1056, DefaultShortSize = 816
            },
            new DocumentSize
            {
                Name = DocumentSizeSelection.Custom,
            }
        ];
    }
    
    //swaps length 
    private void SetSize()
    {
        // Example for A4: portrait gives Width 794 and Height 1123, landscape gives Width 1123 and
        // Height 794; any other orientation value changes nothing.
        switch (Orientation)
        {
            case ViewOrientation.Portrait:
                Width = SelectedDocumentSize.DefaultShortSize;
                Height = SelectedDocumentSize.DefaultLongSize;
                break;
            case ViewOrientation.Landscape:
                Width = SelectedDocumentSize.DefaultLongSize;
                Height = SelectedDocumentSize.DefaultShortSize;
                break;
        }
    }
}
