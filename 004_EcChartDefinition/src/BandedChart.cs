/*
 * Describes one banded chart as an XML-serializable document: header, shared X axis, resources,
 * data sources, plot bands, temporal markers, plot keys, visibility selectors, display settings,
 * input parameters and table layout. Lists whose items vary in type map each XML element name to a
 * concrete class, so the element name decides which subclass is built on load. Collections and the
 * table definition start non-null, so a document that lacks those elements still yields empty
 * values rather than null. The two range methods walk DataSources and change only the entries that
 * are MintakaDataSource, leaving every other source kind untouched.
 */
using CommonElements;
using EcChartDefinition.Arguments;
using EcChartDefinition.DataSource;
using EcChartDefinition.Resources;
using Dalveno.EcoConnect.EcoConnectFoundation;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace EcChartDefinition
{
	[Serializable, XmlRoot(ElementName = "BandedChart")]
	public class BandedChart
	{
		[XmlElement(ElementName = "ChartHeader")]
		public Decorators.ChartHeader? ChartHeader { get; set; }

		public Axis.CommonXAxis? CommonXAxis { get; set; }

		/// <summary>
		/// Only FontStyle elements are mapped here, so FontStyle is the one Resource subclass this
		/// list can hold under an element name.
		/// </summary>
		[XmlArray("ResourceList")]
		[XmlArrayItem("FontStyle", Type = typeof(FontStyle))] // Supports Resource -> FontStyle
		public List<Resource> Resources { get; set; } = new List<Resource>();

		/// <summary>
		/// The element name picks the class that is created; for example, an ArithmeticDataSource
		/// element becomes an ArithmeticDataSource instance stored as a ChartDataSource.
		/// </summary>
		[XmlArray("DataSourceList")]
		[XmlArrayItem("MintakaDataSource", Type = typeof(MintakaDataSource))] // Supports ChartDataSource -> MintakaDataSource
		[XmlArrayItem("MintakaTimeRelativeDataSource", Type = typeof(MintakaTimeRelativeDataSource))]
		[XmlArrayItem("ArithmeticDataSource", Type = typeof(ArithmeticDataSource))]
		public List<ChartDataSource> DataSources { get; set; } = new List<ChartDataSource>();

		[XmlArray("PlotBandList")]
		[XmlArrayItem("PlotBand", Type = typeof(Band.PlotBand))]
		public List<Band.PlotBand> PlotBands { get; set; } = new List<Band.PlotBand>();

		[XmlArray("TempMarkerList")]
		[XmlArrayItem("NowMarker", Type = typeof(Decorators.NowMarker))]
		[XmlArrayItem("TimeMarker", Type = typeof(Decorators.TimeMarker))]
		[XmlArrayItem("IntervalMarker", Type = typeof(Decorators.IntervalMarker))]
		public List<Decorators.TemporalMarker> TemporalMarkers { get; set; } = new List<Decorators.TemporalMarker>();

		[XmlArray("PlotKeyList")]
		[XmlArrayItem("PlotKey", Type = typeof(Decorators.PlotKey))]
		public List<Decorators.PlotKey> PlotKeys { get; set; } = new List<Decorators.PlotKey>();

		[XmlArray("VisibilityGroupSelectorList")]
		[XmlArrayItem("VisibilityGroupSelector", Type = typeof(VisibilityGroupSelector))]
		public List<VisibilityGroupSelector> VisibilityGroupSelectors { get; set; } = new List<VisibilityGroupSelector>();

		[XmlElement(ElementName = "ChartDisplayMode")]
		public ChartDisplayModeType ChartDisplayMode { get; set; }

		[XmlAttribute(AttributeName = "ControllingForecastKey")]
		public string ControllingForecastKey { get; set; } = "";

		[XmlElement(ElementName = "RenderTimezone")]
		public string RenderTimezone { get; set; } = "Pacific/Auckland";

		[XmlAttribute(AttributeName = "Background")]
		public string Background { get; set; } = "#FFF8F8FF";

		[XmlElement(ElementName = "EnableDefaultNowMarker")]
		public bool EnableDefaultNowMarker { get; set; } = true;

		[XmlElement(ElementName = "ValueScrubberMode")]
		public ScrubberActiviationModeType ValueScrubberMode { get; set; } = ScrubberActiviationModeType.ShowAll;

		[XmlArray("InputParamList")]
		[XmlArrayItem("InputParam", Type = typeof(InputParam))]
		public List<InputParam> InputParams { get; set; } = new List<InputParam>();

		// Tabulation configuration
		[XmlElement(ElementName = "TableDefinition")]
		public Table.TableDefinition TableDefinition { get; set; } = new Table.TableDefinition();

		/// <summary>
		/// Puts every entry that passes the MintakaDataSource type test (subclasses pass too) back
		/// on its default range; only UseDefault changes, and any viewport dates already set stay
		/// in place.
		/// </summary>
		public void SetDefaultDataRange()
		{
			foreach (ChartDataSource dataSource in DataSources) 
				if (dataSource is MintakaDataSource) 
					(dataSource as MintakaDataSource).UseDefault = true;
		}
		/// <summary>
		/// Turns the default range off and writes the same start and end to each MintakaDataSource
		/// entry; the dates are stored as given, and no check on their order is made here.
		/// </summary>
		public void SetSpecificDataRange(DateTime start, DateTime end)
		{
			foreach (ChartDataSource dataSource in DataSources)
				if (dataSource is MintakaDataSource)
				{
					(dataSource as MintakaDataSource).UseDefault = false;
					(dataSource as MintakaDataSource).ViewportStartDate = start;
					(dataSource as MintakaDataSource).ViewportEndDate = end;
				}
		}
	}
}
