/*
 * Category lists for the report model: product kinds and their chart, table, image or
 * document-table grouping, how a product's time is chosen and the relative unit it uses, page
 * orientation and size, template status, tool and template modes, and the fields that can be
 * filled from current data.
 */
using System.ComponentModel;

namespace Dalveno.EcoConnect3.ECModReportManager.Model;

/// <summary>
/// Group items of the same type using items from ProductType enum
/// </summary>
/// <remarks>CompositeValueProduct, ObservedConstant and ForecastSummaryDataTable should never
/// appear in same type as they are not table type products. See the indivisual product adapters</remarks>
public enum ProductClass
{
    CompositeValueProduct,
    SummaryDataTable,
    ForecastSummaryDataTable,
    ObservedConstant,
    ForecastSummaryTableSet,
    TemporalObservationDataStream,
    ArealObservationImageStream,
    ForecastDocumentStream,
    GeoTemporalObsDataStream,
    ArealForecastImageStream,
    ObservationDocumentStream,
    TemporalForecastStream,
    Map,
    GroupedSummaryDataSet,
    ForecastCompositeValueTable
};

/// <summary>
/// Group items according to it's properties
/// </summary>
/// <remarks>gerotemporal and Time series data will go to chart type</remarks>
public enum ProductType
{
    Chart,
    Table,
    Image,
    DocTable
}

public enum EcProductTimeType
{
    Latest,
    FixedTime,
    RelativeTime,
    [Browsable(true)]
    ForecastTime
}

public enum RelativeTimeUnit
{
    Hours,
    Days,
    Weeks
}

public enum ViewOrientation
{
    Portrait,
    Landscape
}

public enum DocumentSizeSelection
{
    A3, A4, Letter, Custom
}

public enum ReportTempleteStatus
{
    /// <summary>
    /// None is the first member and has the value 0, so it is the value of any status field that
    /// has not been set.
    /// </summary>
    None,
    Draft,
    Published
}

public enum ToolMode
{
    None,
    EditMode,
    DistributionMode,
    ScheduleMode
}

public enum ReportTemplateMode
{
    EditMode,
    PublishMode
}

public enum FieldDataSelectEnum
{
    CurrentDate,
    CurrentUser
}
