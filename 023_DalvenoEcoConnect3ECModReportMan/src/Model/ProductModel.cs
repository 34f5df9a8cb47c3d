/*
 * Base of the catalogue and My EC product components: the product's name, how its time is chosen
 * (latest data, fixed dates, a period back from now, or a forecast run), the validity dates, the
 * header and footer it prints, and the viewer that renders it. Subclasses find their product and
 * build the viewer; ErrorMessages collects what went wrong while loading a template.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Xml.Serialization;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect2.ECCommonServices.Product;

namespace Dalveno.EcoConnect3.ECModReportManager.Model;

[Serializable]
public abstract class ProductModel : BaseModel
{
    protected ProductType _productType;
    protected DateTime? _validityStart;
    protected DateTime? _validityEnd;
    protected EcProductTimeType _productTimeType;

    private string _name;
    private int _relativeTime = 1;
    private RelativeTimeUnit _relativeTimeUnit = RelativeTimeUnit.Days;
    private ForecastInstance _analysisTime;
    private List<ForecastInstance> _availableAnalysisTimes;

    protected ProductModel()
    {
        Width = 500;
        Height = 300;
        MinWidth = 100;
        MinHeight = 60;
    }

    [XmlIgnore]
    [Browsable(false)]
    public List<string> ErrorMessages { get; } = [];

    [Category("Product Details")]
    [ReadOnly(true)]
    [XmlElement(Order = 8)]
    public string Name
    {
        get => _name;
        set
        {
            if (_name == value) return;
            _name = value;
            OnPropertyChanged();
        }
    }

    [Category("Product Details")]
    [DisplayName("Product Id")]
    [ReadOnly(true)]
    [XmlIgnore]
    public string ExternalProductId { get; set; }

    [Browsable(false)]
    [XmlIgnore]
    public bool HasProduct { get; set; }

    [Category("Product Details")]
    [DisplayName("Time")]
    [RefreshProperties(RefreshProperties.All)]
    [XmlElement(Order = 9)]
    public EcProductTimeType DataTimeType
    {
        get => _productTimeType;
        set
        {
            if (_productTimeType == value) return;
            _productTimeType = value;
            OnPropertyChanged();
            DateTimeValidate(ValidityStart, nameof(ValidityStart));
            DispatchRefreshView();
        }
    }

    [Category("Product Details")]
    [DisplayName("Start")]
    [XmlElement(Order = 10)]
    public DateTime? ValidityStart
    {
        get => _validityStart;
        set
        {
            if (_validityStart == value) return;
            _validityStart = value;
            // While a template is read, the product comes after the dates: nothing to check yet.
            if (HasProduct)
            {
                SetAnotherDate();
                DateTimeValidate(_validityStart);
                if (DataTimeType == EcProductTimeType.ForecastTime) GetAvailableAnalysiseTime();
            }
            OnPropertyChanged();
            OnPropertyChanged(nameof(ValidityEnd));
            DispatchRefreshView();
        }
    }

    [Category("Product Details")]
    [DisplayName("End")]
    [XmlElement(Order = 11)]
    public DateTime? ValidityEnd
    {
        get => _validityEnd;
        set
        {
            if (_validityEnd == value) return;
            _validityEnd = value;
            DateTimeValidate(_validityEnd);
            OnPropertyChanged();
            DispatchRefreshView();
        }
    }

    /// <summary>With RelativeTime, the product shows this many units back from the time it is printed.</summary>
    [Category("Product Details")]
    [DisplayName("Period")]
    [XmlElement(Order = 12)]
    public int RelativeTime
    {
        get => _relativeTime;
        set
        {
            _relativeTime = Math.Max(1, value);
            OnPropertyChanged();
        }
    }

    [Category("Product Details")]
    [DisplayName("Period Unit")]
    [XmlElement(Order = 13)]
    public RelativeTimeUnit RelativeTimeUnit
    {
        get => _relativeTimeUnit;
        set
        {
            _relativeTimeUnit = value;
            OnPropertyChanged();
        }
    }

    [Browsable(false)]
    [XmlElement(Order = 14)]
    public long? ForecastControlProductId { get; set; }

    /// <summary>The forecast run shown with ForecastTime; stored by its analysis time.</summary>
    [Category("Product Details")]
    [DisplayName("Forecast")]
    [XmlIgnore]
    public ForecastInstance AnalysisTime
    {
        get => _analysisTime;
        set
        {
            _analysisTime = value;
            OnPropertyChanged();
            DispatchRefreshView();
        }
    }

    [Browsable(false)]
    [XmlElement(Order = 15)]
    public DateTime? AnalysisTimeUtc
    {
        get => _analysisTime?.AnalysisTime;
        set => _analysisTime = value == null ? null : new ForecastInstance { AnalysisTime = value.Value };
    }

    [Browsable(false)]
    [XmlIgnore]
    public List<ForecastInstance> AvailableAnalysisTimes
    {
        get => _availableAnalysisTimes;
        set
        {
            _availableAnalysisTimes = value;
            OnPropertyChanged();
        }
    }

    [Category("Footer & Header")]
    [DisplayName("Show Header")]
    [XmlElement(Order = 16)]
    public bool ShowHeader { get; set; } = true;

    [Category("Footer & Header")]
    [DisplayName("Show Footer")]
    [XmlElement(Order = 17)]
    public bool ShowFooter { get; set; } = true;

    /// <summary>The viewer shown in the designer, rebuilt by DispatchRefreshView.</summary>
    [Browsable(false)]
    [XmlIgnore]
    public IProductViewer ProductViewer { get; private set; }

    /// <summary>The footer text: the period or forecast run the product shows.</summary>
    [Browsable(false)]
    [XmlIgnore]
    public string TimeDescription => DataTimeType switch
    {
        EcProductTimeType.Latest => "Latest data",
        EcProductTimeType.RelativeTime => $"Last {RelativeTime} {RelativeTimeUnit.ToString().ToLower()}",
        EcProductTimeType.ForecastTime => $"Forecast of {AnalysisTime?.AnalysisTime.ToLocalTime():g}",
        _ => $"{ValidityStart:g} - {ValidityEnd:g}"
    };

    public void LogError(string message)
    {
        ServiceLocator.Current.GetInstance<ILoggingService>()?.LogError(message);
    }

    /// <summary>Sorts the product class into the chart, table, image or document group.</summary>
    public void SetProductVariables(string productClass)
    {
        Enum.TryParse(productClass, out ProductClass productClassValue);
        _productType = productClassValue switch
        {
            ProductClass.ArealObservationImageStream or ProductClass.ArealForecastImageStream or ProductClass.Map => ProductType.Image,
            ProductClass.ForecastDocumentStream or ProductClass.ObservationDocumentStream => ProductType.DocTable,
            ProductClass.SummaryDataTable or ProductClass.ForecastSummaryTableSet or ProductClass.GroupedSummaryDataSet
                or ProductClass.ForecastCompositeValueTable => ProductType.Table,
            _ => ProductType.Chart
        };
    }

    /// <summary>Rebuilds the designer's viewer on the UI thread; without an application (the report server) nothing is shown.</summary>
    public void DispatchRefreshView()
    {
        Application.Current?.Dispatcher.BeginInvoke(() =>
        {
            ProductViewer?.Dispose();
            ProductViewer = BuildProductViewer();
            ProductViewer?.OnLoad();
            OnPropertyChanged(nameof(ProductViewer));
        });
    }

    /// <summary>A new viewer for printing, with a relative period moved up to now.</summary>
    public IProductViewer CreateProductViewer()
    {
        if (DataTimeType == EcProductTimeType.RelativeTime)
        {
            var now = DateTime.Now;
            _validityEnd = now;
            _validityStart = RelativeTimeUnit switch
            {
                RelativeTimeUnit.Hours => now.AddHours(-RelativeTime),
                RelativeTimeUnit.Weeks => now.AddDays(-7 * RelativeTime),
                _ => now.AddDays(-RelativeTime)
            };
        }
        return BuildProductViewer();
    }

    protected abstract IProductViewer BuildProductViewer();

    /// <summary>A viewer is built only for a product that loaded without errors.</summary>
    public bool NeedRefresh()
    {
        return HasProduct && !HasErrors;
    }

    /// <summary>The time a viewer is given: none for the latest data, else the time to the minute.</summary>
    public DateTime? FormatDateTime(DateTime? dateTime)
    {
        if (DataTimeType == EcProductTimeType.Latest || dateTime == null) return null;
        var value = dateTime.Value;
        return new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, 0, value.Kind);
    }

    protected virtual void SetAnotherDate()
    {
    }

    protected virtual void GetAvailableAnalysiseTime()
    {
    }

    protected virtual void DateTimeValidate(DateTime? dateTime, [CallerMemberName] string propertyName = null)
    {
    }

    protected virtual bool IsValidDateTime(DateTime? dateTime)
    {
        return true;
    }
}
