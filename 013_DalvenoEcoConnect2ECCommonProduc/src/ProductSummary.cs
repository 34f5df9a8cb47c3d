/*
 * Base record for a catalogue product, serialized with DataContract names; every setter raises a
 * change notification. The linked location, domain and range objects are held beside their ids but
 * are not serialized, so they must be filled in separately from LocationId, DomainId and RangeId.
 * The search methods look for substrings in lower-cased names. Clone copies scalar values and ids
 * from another summary and drops the linked objects. DataStart and DataEnd are virtual so that a
 * composite can derive them from its parts.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;

namespace Dalveno.EcoConnect2.ECCommonProduct.Model
{
    [DataContract(Name = "products")]
    public class ProductSummary : NotifyPropertyChanged
    {
        private long _productId;

        private long _categorisedProductId;

        private long _categoryId;

        private int _sortOrder;

        private string _productClass;

        private string _name;

        private string _shortName;

        private string _description;

        private string _externalProductId;

        private long? _domainId;

        private long? _rangeId;

        private long? _locationId;

        private DateTime? _dataStart;

        private DateTime? _dataEnd;

        private DateTime? _lastIngestion;

        private DateTime? _lastDefinitionUpdate;

        private long _refreshIntervalSeconds;

        private long _initialExtentSeconds;

        private long _scrollIncrementSeconds;

        private long _ingestfrequencySeconds;

        private long? _defaultVisualisationId;

        [System.Xml.Serialization.XmlIgnore]
        private Location _location;

        [System.Xml.Serialization.XmlIgnore]
        private ProductMeasure _domain;

        [System.Xml.Serialization.XmlIgnore]
        private ProductMeasure _range;

        [System.Xml.Serialization.XmlIgnore]
        private bool _isUpdating;

        /// <summary>
        /// Searches only the product Name, not the location name, lower-casing both sides in the
        /// current culture. A null product name never matches, an empty search string matches any
        /// non-null name, and a null argument throws.
        /// </summary>
        public bool MatchesLocationSearch(string name)
        {
            string tmpStr = name.ToLower();

            if (this.Name != null && this.Name.ToLower().Contains(tmpStr))
            {
                return true;
            }
            return false;
        }

        public bool MatchesSearch(string term)
        {
            // Split with no arguments breaks on any whitespace and keeps empty entries, so "a  b"
            // yields three words with an empty one in the middle. An empty word matches whenever
            // any searched field is non-null.
            string[] split = term.Split();
            int matchCount = 0;

            // Words are not lower-cased here, so the caller must lower-case term; an upper-case
            // letter can never match the lower-cased fields.
            foreach (string s in split)
            {
                // Each word may match a different field. For "river gauge" against Name "River
                // flow" and location name "Gauge 4", both words match, and the method returns
                // true.
                if (TestTerm(s))
                {
                    matchCount++;
                }
            }

            // All search criteria must match for the summary to be returned.
            if (matchCount == split.Count())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Tests if a given search term is found within any one of the fields; name or location name 
        /// or external product id.
        /// </summary>
        /// <param name="term">A single search term (must be trimmed for white space and lower cased)</param>
        /// <returns>
        /// True if a match is found in name or location name for this summary.
        /// </returns>
        private bool TestTerm(string term)
        {
            // Fields are tried in the order name, location name, external id, and the first match
            // returns; a null field or a missing Location is skipped rather than failing.
            if (Name != null && Name.ToLower().Contains(term))
            {
                return true;
            }

            if (Location != null && Location.Name != null &&
                Location.Name.ToLower().Contains(term))
            {
                return true;
            }

            if (ExternalProductId != null &&
                ExternalProductId.ToLower().Contains(term))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Serialized as productId; CategorisedProductId and CategoryId below are separate values,
        /// and Clone copies all three.
        /// </summary>
        [DataMember(Name = "productId")]
        public long ProductId
        {
            get { return _productId; }
            set
            {
                _productId = value;
                OnPropertyChanged("ProductId");
            }
        }

        [DataMember(Name = "categorisedProductId")]
        public long CategorisedProductId
        {
            get { return _categorisedProductId; }
            set
            {
                _categorisedProductId = value;
                OnPropertyChanged("CategorisedProductId");
            }
        }

        [DataMember(Name = "categoryId")]
        public long CategoryId
        {
            get { return _categoryId; }
            set
            {
                _categoryId = value;
                OnPropertyChanged("CategoryId");
            }
        }

        [DataMember(Name = "sortOrder")]
        public int SortOrder
        {
            get { return _sortOrder; }
            set
            {
                _sortOrder = value;
                OnPropertyChanged("SortOrder");
            }
        }

        [DataMember(Name = "productClass")]
        public string ProductClass
        {
            get { return _productClass; }
            set
            {
                _productClass = value;
                OnPropertyChanged("ProductClass");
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

        [DataMember(Name = "externalProductId")]
        public string ExternalProductId
        {
            get { return _externalProductId; }
            set
            {
                _externalProductId = value;
                OnPropertyChanged("ExternalProductId");
            }
        }

        /// <summary>
        /// Virtual; CompositeProductSummary overrides the getter to derive the start from its
        /// contained products.
        /// </summary>
        [DataMember(Name = "dataStart")]
        public virtual DateTime? DataStart
        {
            get { return _dataStart; }
            set
            {
                _dataStart = value;
                OnPropertyChanged("DataStart");
            }
        }

        /// <summary>
        /// CompositeProductSummary overrides this the same way, taking the latest end among its
        /// contained products.
        /// </summary>
        [DataMember(Name = "dataEnd")]
        public virtual DateTime? DataEnd
        {
            get { return _dataEnd; }
            set
            {
                _dataEnd = value;
                OnPropertyChanged("DataEnd");
            }
        }

        [DataMember(Name = "lastIngestion")]
        public DateTime? LastIngestion
        {
            get { return _lastIngestion; }
            set
            {
                _lastIngestion = value;
                OnPropertyChanged("LastIngestion");
            }
        }

        [DataMember(Name = "refreshIntervalSeconds")]
        public long RefreshIntervalSeconds
        {
            get { return _refreshIntervalSeconds; }
            set
            {
                _refreshIntervalSeconds = value;
                OnPropertyChanged("RefreshIntervalSeconds");
            }
        }

        [DataMember(Name = "initialExtentSeconds")]
        public long InitialExtentSeconds
        {
            get { return _initialExtentSeconds; }
            set
            {
                _initialExtentSeconds = value;
                OnPropertyChanged("InitialExtentSeconds");
            }
        }

        [DataMember(Name = "scrollIncrementSeconds")]
        public long ScrollIncrementSeconds
        {
            get { return _scrollIncrementSeconds; }
            set
            {
                _scrollIncrementSeconds = value;
                OnPropertyChanged("ScrollIncrementSeconds");
            }
        }

        [DataMember(Name = "ingestFrequencySeconds")]
        public long IngestFrequencySeconds
        {
            get { return _ingestfrequencySeconds; }
            set
            {
                _ingestfrequencySeconds = value;
                OnPropertyChanged("IngestFrequencySeconds");
            }
        }

        /// <summary>
        /// Has no DataMember, so only LocationId goes over the wire and this object must be
        /// attached separately; TestTerm reads its Name when it is present.
        /// </summary>
        public Location Location
        {
            get { return _location; }
            set
            {
                _location = value;
                OnPropertyChanged("Location");
            }
        }

        /// <summary>
        /// Nullable, so a product without a domain measure carries null here; the Domain object
        /// below is not serialized.
        /// </summary>
        [DataMember(Name = "domainId")]
        public long? DomainId
        {
            get { return _domainId; }
            set
            {
                _domainId = value;
                OnPropertyChanged("DomainId");
            }
        }

        [DataMember(Name = "rangeId")]
        public long? RangeId
        {
            get { return _rangeId; }
            set
            {
                _rangeId = value;
                OnPropertyChanged("RangeId");
            }
        }

        [DataMember(Name = "locationId")]
        public long? LocationId
        {
            get { return _locationId; }
            set
            {
                _locationId = value;
                OnPropertyChanged("LocationId");
            }
        }

        /// <summary>
        /// Domain and Range are ProductMeasure objects outside the data contract; nothing here
        /// keeps them in step with DomainId and RangeId.
        /// </summary>
        public ProductMeasure Domain
        {
            get { return _domain; }
            set
            {
                _domain = value;
                OnPropertyChanged("Domain");
            }
        }

        public ProductMeasure Range
        {
            get { return _range; }
            set
            {
                _range = value;
                OnPropertyChanged("Range");
            }
        }

        /// <summary>
        /// Outside the data contract and not copied by Clone; setting it only stores the value and
        /// raises a change notification.
        /// </summary>
        public bool IsUpdating
        {
            get { return _isUpdating; }
            set
            {
                _isUpdating = value;
                OnPropertyChanged("IsUpdating");
            }
        }

        /// <summary>
        /// Also outside the data contract and not copied by Clone.
        /// </summary>
        public DateTime? LastDefinitionUpdate
        {
            get { return _lastDefinitionUpdate; }
            set
            {
                _lastDefinitionUpdate = value;
                OnPropertyChanged("LastDefinitionUpdate");
            }
        }

        /// <summary>
        /// Both are runtime type tests, so a plain ProductSummary or a RawProductSummary reports
        /// false for each.
        /// </summary>
        public bool IsComposite => this is CompositeProductSummary;

        public bool IsForecast => this is ForecastProductSummary;

        /// <summary>
        /// Serialized as defaultVisualisationTemplateId, a longer name than the property.
        /// </summary>
        [DataMember(Name = "defaultVisualisationTemplateId")]
        public long? DefaultVisualisationId
        {
            get { return _defaultVisualisationId; }
            set
            {
                _defaultVisualisationId = value;
                OnPropertyChanged("DefaultVisualisationId");
            }
        }

        /// <summary>
        /// Copies the scalar fields and the three ids, each through its setter, so every change
        /// raises a notification. Location, Domain and Range are reset to null rather than shared,
        /// so they must be reattached from the copied ids. LastDefinitionUpdate, IsUpdating and
        /// subclass fields keep their current values, and a null product throws
        /// NullReferenceException.
        /// </summary>
        public void Clone(ProductSummary product)
        {
            ProductClass = product.ProductClass;
            ProductId = product.ProductId;
            CategoryId = product.CategoryId;
            CategorisedProductId = product.CategorisedProductId;
            SortOrder = product.SortOrder;
            ProductClass = product.ProductClass;
            Name = product.Name;
            ShortName = product.ShortName;
            Description = product.Description;
            ExternalProductId = product.ExternalProductId;
            // When the source is a composite, these reads return values derived from its contained
            // products.
            DataStart = product.DataStart;
            DataEnd = product.DataEnd;
            IngestFrequencySeconds = product.IngestFrequencySeconds;
            ScrollIncrementSeconds = product.ScrollIncrementSeconds;
            InitialExtentSeconds = product.InitialExtentSeconds;
            RefreshIntervalSeconds = product.RefreshIntervalSeconds;
            DefaultVisualisationId = product.DefaultVisualisationId;
            LastIngestion = product.LastIngestion;
            Location = null;
            LocationId = product.LocationId;
            Domain = null;
            DomainId = product.DomainId;
            Range = null;
            RangeId = product.RangeId;
        }
    }
}
