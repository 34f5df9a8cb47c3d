using System.Xml.Serialization;

namespace Dalveno.EcoConnect.Module.CompositeTableSys.Model;

[System.Serializable]
[XmlRoot(ElementName = "DefaultSettings")]
public class Settings
{
    /// <summary>
    /// Duration in days of time range; from query start time (today), or user setting start time
    /// </summary>
    [XmlAttribute(AttributeName = "DurationInDays")]
    public int DurationInDays { get; set; }

    [XmlAttribute(AttributeName = "StartTime")]
    public int StartTime { get; set; }

    [XmlAttribute(AttributeName = "EndTime")]
    public int EndTime { get; set; }

    [XmlAttribute(AttributeName = "TimeIntervalInHours")]
    public int TimeIntervalInHours { get; set; } = 1;

    [XmlAttribute(AttributeName = "CheckingStartTime")]
    public int CheckingStartTime { get; set; }

    [XmlAttribute(AttributeName = "CheckingEndTime")]
    public int CheckingEndTime { get; set; }

    /// <summary>
    /// The hour to show indices for, or search for best colour for daily data.
    /// </summary>
    public int CheckingCenterHour => this.CheckingStartTime + ((this.CheckingEndTime - this.CheckingStartTime) / 2);
}
