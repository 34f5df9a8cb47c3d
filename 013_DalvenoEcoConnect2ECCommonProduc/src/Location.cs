/*
 * Base record for a catalogue site, serialized with short wire names; most setters raise a change
 * notification. Point and area sites derive from it, and IsStation and IsArea report which kind an
 * instance is. Clone copies a fixed subset of identifying fields from another site into this one.
 */
using System.Runtime.Serialization;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;

namespace Dalveno.EcoConnect2.ECCommonProduct.Model
{
    [DataContract(Name = "location")]
    public class Location : NotifyPropertyChanged
    {
        private long _id;

        private string _name;

        private string _externalId;

        private string _description;

        private string _riverRunId;

        private string _stationId;

        private string _locSearchFlag;

        private string _acronym;

        private string _locTypeCode;

        private string _shortName;

        private bool _isPrivate;

        private long? _elevation;

        /// <summary>
        /// Serialized as lId. Other short wire names, such as eId and lClass, also differ from
        /// their property names, which matters when matching the wire format.
        /// </summary>
        [DataMember(Name = "lId")]
        public long Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        [DataMember(Name = "eId")]
        public string ExternalId
        {
            get { return _externalId; }
            set
            {
                _externalId = value;
                OnPropertyChanged("ExternalId");
            }
        }

        [DataMember(Name = "name")]
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        [DataMember(Name = "description")]
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        [DataMember(Name = "riverRunId")]
        public string RiverRunId
        {
            get { return _riverRunId; }
            set
            {
                _riverRunId = value;
                OnPropertyChanged("RiverRunId");
            }
        }

        [DataMember(Name = "stationId")]
        public string StationId
        {
            get { return _stationId; }
            set
            {
                _stationId = value;
                OnPropertyChanged("StationId");
            }
        }

        /// <summary>
        /// Has no DataMember, so it is not serialized under the DataContract; IsPrivate below is
        /// the same.
        /// </summary>
        public string LocSearchFlag
        {
            get { return _locSearchFlag; }
            set
            {
                _locSearchFlag = value;
                OnPropertyChanged("LocSearchFlag");
            }
        }

        [DataMember(Name = "acronym")]
        public string Acronym
        {
            get { return _acronym; }
            set
            {
                _acronym = value;
                OnPropertyChanged("Acronym");
            }
        }

        [DataMember(Name = "locTypeCode")]
        public string LocTypeCode
        {
            get { return _locTypeCode; }
            set
            {
                _locTypeCode = value;
                OnPropertyChanged("LocTypeCode");
            }
        }

        [DataMember(Name = "shortName")]
        public string ShortName
        {
            get { return _shortName; }
            set
            {
                _shortName = value;
                OnPropertyChanged("ShortName");
            }
        }

        /// <summary>
        /// This and the coordinate properties below are plain auto-properties, so changing them
        /// raises no change notification.
        /// </summary>
        [DataMember(Name = "lClass")]
        public string LocationClass { get; set; }

        [DataMember(Name = "latitude")]
        public double? Latitude { get; set; }

        [DataMember(Name = "longitude")]
        public double? Longitude { get; set; }

        /// <summary>
        /// The bottom-left and top-right values are plain numbers kept apart from the LatLong
        /// corners of AreaLocation; nothing here copies between the two.
        /// </summary>
        [DataMember(Name = "blLatitude")]
        public double? BlLatitude { get; set; }

        [DataMember(Name = "blLongitude")]
        public double? BlLongitude { get; set; }

        [DataMember(Name = "trLatitude")]
        public double? TrLatitude { get; set; }

        [DataMember(Name = "trLongitude")]
        public double? TrLongitude { get; set; }

        public bool IsPrivate
        {
            get { return _isPrivate; }
            set
            {
                _isPrivate = value;
                OnPropertyChanged("IsPrivate");
            }
        }

        /// <summary>
        /// Serialized as heightAmsl; the property is nullable, so a missing height stays null.
        /// </summary>
        [DataMember(Name = "heightAmsl")]
        public long? Elevation
        {
            get { return _elevation; }
            set
            {
                _elevation = value;
                OnPropertyChanged("Elevation");
            }
        }

        /// <summary>
        /// Both are type tests on the runtime instance, so a plain Location is neither a station
        /// nor an area.
        /// </summary>
        public bool IsStation => this is PointLocation;

        public bool IsArea => this is AreaLocation;

        /// <summary>
        /// Copies eight fields, each through its setter, so every copy raises a change
        /// notification. The coordinates, RiverRunId, Acronym, LocationClass, IsPrivate,
        /// LocSearchFlag and any subclass data keep their current values. A null argument throws
        /// NullReferenceException.
        /// </summary>
        public void Clone(Location anotherLocation)
        {
            Name = anotherLocation.Name;
            Id = anotherLocation.Id;
            ExternalId = anotherLocation.ExternalId;
            Description = anotherLocation.Description;
            ShortName = anotherLocation.ShortName;
            Elevation = anotherLocation.Elevation;
            LocTypeCode = anotherLocation.LocTypeCode;
            StationId = anotherLocation.StationId;
        }
    }
}
