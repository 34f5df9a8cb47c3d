/*
 * Configures a Mintaka product source for a chart, covering product ids, viewport dates, analysis
 * time, sampling options and climatology year shifting. It is edited in a property grid and saved
 * by XmlSerializer. Several boolean setters show or hide other properties at run time through
 * SetAttribute, which writes into the BrowsableAttribute instance that TypeDescriptor returns;
 * RefreshProperties asks the grid to read them again. The XxxSpecified properties follow the
 * XmlSerializer convention of deciding per property whether it is written, mostly tied to
 * UseDefault. ClimatologyYearOffset parses an offset and moves the years of the viewport dates to
 * match it.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace EcChartDefinition.DataSource
{
    [Serializable]
    [System.Xml.Serialization.XmlRoot(ElementName = "MintakaDataSource")]
    public class MintakaDataSource : ChartDataSource
    {
        /// <summary>
        /// Text that SetAttribute searches for, ignoring case, in the names of an attribute's
        /// private fields.
        /// </summary>
        private const string Browsable = "browsable";
        private const string IsReadOnly = "isReadOnly";
        
        private string _yearOffset;
        private bool _needYearCalc = false;
        private bool _useAnalysisTime = false;
        private bool _sampleUtc = true;
        private bool _useDefault = true;

        [DisplayName("Product ID")]
        [ReadOnly(true)]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "ProductId")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(2)]
        public long ProductId
        {
            get;
            set;
        }

        [Browsable(false)]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Source")]
        public string Source
        {
            get;
            set;
        } = "Default";

        [DisplayName("External Product ID")]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "ExternalProductId")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(3)]
        public string ExternalProductId
        {
            get;
            set;
        } = "";

        [DisplayName("View Port Start Date")]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "ViewportStartDate")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(7)]
        [Browsable(false)]
        public DateTime ViewportStartDate
        {
            get;
            set;
        }

        [DisplayName("View Port End Date")]
        [DataType(System.ComponentModel.DataAnnotations.DataType.Date)]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "ViewportEndDate")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(8)]
        [Browsable(false)]
        public DateTime ViewportEndDate
        {
            get;
            set;
        }

        [DisplayName("Use Analysis Time")]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "UseAnalysisTime")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(4)]
        [RefreshProperties(RefreshProperties.All)]
        public bool UseAnalysisTime
        {
            get => _useAnalysisTime;
            set
            {
                if (_useAnalysisTime == value)
                {
                    return;
                }

                _useAnalysisTime = value;

                // RequestedAnalysisTime is shown only while analysis time is in use; through
                // RequestedAnalysisTimeSpecified the same flag decides whether that time is saved.
                SetAttribute<BrowsableAttribute>(nameof(RequestedAnalysisTime), value, Browsable);
            }
        }

        [DisplayName("Requested Analysis Time")]
        [DataType(System.ComponentModel.DataAnnotations.DataType.Date)]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "RequestedAnalysisTime")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(5)]
        [Browsable(false)]
        public DateTime RequestedAnalysisTime
        {
            get;
            set;
        }

        [DisplayName("Use Default")]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "UseDefault")]
        [RefreshProperties(RefreshProperties.All)]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(6)]
        public bool UseDefault
        {
            get => _useDefault;
            set
            {
                if (_useDefault == value)
                {
                    return;
                }

                _useDefault = value;

                // The date properties are shown only when defaults are off, hence !value.
                SetAttribute<BrowsableAttribute>(nameof(ViewportEndDate), !value, Browsable);
                SetAttribute<BrowsableAttribute>(nameof(ViewportStartDate), !value, Browsable);
                SetAttribute<BrowsableAttribute>(nameof(SampleStartDateUtc), !value, Browsable);

            }
        }

        /// <summary>
        /// This, ShiftClimatologySampleYearSpecified and NeedYearCalculationSpecified all return
        /// !UseDefault, so those values are saved only while defaults are off.
        /// </summary>
        [Browsable(false)]
        public bool SampleStartDateUtcSpecified
        {
            get => !UseDefault;
        }

        [Browsable(false)]
        public bool ViewportStartDateSpecified
        {
            // The start date is written when defaults are off or a date has been set. With
            // UseDefault true and an unset date (DateTime.MinValue), the attribute is omitted. The
            // end date below follows the same rule.
            get => !UseDefault || ViewportStartDate > DateTime.MinValue;
        }

        [Browsable(false)]
        public bool ViewportEndDateSpecified
        {
            get => !UseDefault || ViewportEndDate > DateTime.MinValue;
        }

        [DisplayName("Sample On Hours")]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "SampleOnHours")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(9)]
        public bool SampleOnHours
        {
            get;
            set;
        }

        /// <summary>
        /// Only SampleOnHours has a Specified gate; SampleOnMins and both sample values are always
        /// written.
        /// </summary>
        [Browsable(false)]
        public bool SampleOnHoursSpecified
        {
            get => !UseDefault;
        }

        [DisplayName("Sample On Mins")]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "SampleOnMins")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(10)]
        public bool SampleOnMins
        {
            get;
            set;
        }

        [DisplayName("Hours Sample Value")]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "HoursSampleVal")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(12)]
        public long HoursSampleVal
        {
            get;
            set;
        }

        [DisplayName("Mins Sample Value")]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "MinsSampleVal")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(13)]
        public long MinsSampleVal
        {
            get;
            set;
        }

        [Browsable(false)]
        public bool RequestedAnalysisTimeSpecified
        {
            get => UseAnalysisTime;
        }

        [DisplayName("Sample UTC")]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "SampleUtc")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(11)]
        public bool SampleUtc
        {
            get => _sampleUtc;
            set => _sampleUtc = value;
        }


        /// <summary>
        /// Defaults to the UTC time at construction, so each new instance starts with the time it
        /// was created.
        /// </summary>
        [DisplayName("Sample Start Date UTC")]
        [DataType(System.ComponentModel.DataAnnotations.DataType.Date)]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "SampleStartDateUtc")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(15)]
        [Browsable(false)]
        public DateTime SampleStartDateUtc
        {
            get;
            set;
        } = DateTime.UtcNow;

        [Browsable(false)]
        public bool ShiftClimatologySampleYearSpecified
        {
            get => !UseDefault;
        }

        /// <summary>
        /// Hidden from the grid, and nothing in this class makes it visible; defaults to true.
        /// </summary>
        [DisplayName("Shift Climatology Sample Year")]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "ShiftClimatologySampleYear")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(16)]
        [Browsable(false)]
        public bool ShiftClimatologySampleYear
        {
            get;
            set;
        } = true;

        [DisplayName("Shift Climatology Sample")]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "ShiftClimatologySample")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(14)]
        public bool ShiftClimatologySample
        {
            get;
            set;
        }

        [DisplayName("Climatology Year Offset")]
        [Description("Current year=0, previous year=-1")]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "ClimatologyYearOffset")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(18)]
        [Browsable(false)]
        [RefreshProperties(RefreshProperties.All)]
        public string ClimatologyYearOffset
        {
            get => _yearOffset;
            set
            {
                // Null, empty or unchanged text is ignored. Text that Convert.ToInt32 cannot parse
                // is dropped without changing the stored offset or the dates.
                if (String.IsNullOrEmpty(value) || _yearOffset == value)
                {
                    return;
                }

                int offsetYear;
                try
                {
                    offsetYear = Convert.ToInt32(value);
                }
                catch
                {
                    return;
                }

                _yearOffset = value;

                // The target year is the current year plus the offset, so an offset of -1 gives
                // last year. The month of ViewportEndDate decides the split. If the current month
                // is not after it, the end moves to the target year and the start one year
                // earlier. Otherwise the start moves to the target year and the end one year
                // later. Example: current month 3, end month 6, offset -1 sends the end to the
                // current year minus 1 and the start to the current year minus 2.
                int yearOffsetConsideredMonth = DateTime.Now.Year + offsetYear;

                if (DateTime.Now.Month <= ViewportEndDate.Month)
                {
                    // AddYears keeps month and day, except that 29 February becomes 28 February in
                    // a non-leap year.
                    ViewportEndDate = ViewportEndDate.AddYears(yearOffsetConsideredMonth - ViewportEndDate.Year);
                    ViewportStartDate = ViewportStartDate.AddYears(yearOffsetConsideredMonth - 1 - ViewportStartDate.Year);
                    return;
                }

                ViewportEndDate = ViewportEndDate.AddYears(yearOffsetConsideredMonth + 1 - ViewportEndDate.Year);
                ViewportStartDate = ViewportStartDate.AddYears(yearOffsetConsideredMonth - ViewportStartDate.Year);

            }
        }

        [DisplayName("Need Calculate Year")]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "NeedYearCalculation")]
        [RefreshProperties(RefreshProperties.All)]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(17)]
        public bool NeedYearCalculation
        {
            get => _needYearCalc;
            set
            {
                if (_needYearCalc == value)
                {
                    return;
                }

                _needYearCalc = value;

                // Clearing the stored text means the same offset string set later no longer counts
                // as unchanged and will shift the dates again.
                if (!_needYearCalc)
                {
                    _yearOffset = null;
                }

                // ClimatologyYearOffset is shown, and through ClimatologyYearOffsetSpecified
                // saved, only while this flag is true.
                SetAttribute<BrowsableAttribute>(nameof(ClimatologyYearOffset), value, Browsable);
            }
        }

        [Browsable(false)]
        public bool ClimatologyYearOffsetSpecified
        {
            get => NeedYearCalculation;
        }

        [Browsable(false)]
        public bool NeedYearCalculationSpecified
        {
            get => !UseDefault;
        }

        /// <summary>
        /// Returns Key as the display text; this is null if no key was ever set.
        /// </summary>
        public override string ToString()
        {
            return Key;
        }

        /// <summary>
        /// Gets the attribute instance that TypeDescriptor reports for the named property of this
        /// runtime type. It then finds the first non-public instance field whose name contains
        /// fieldName and overwrites that field with newAttributeValue. If no field matches, field
        /// is null and nothing changes.
        /// </summary>
        private void SetAttribute<T>(string propertyName, object newAttributeValue, string fieldName) where T : Attribute
        {
            T attribute = (T)TypeDescriptor.GetProperties(GetType())[propertyName].Attributes[typeof(T)];
            FieldInfo field = Array.Find(attribute.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance), f => f.Name.Contains(fieldName, StringComparison.OrdinalIgnoreCase));
            field?.SetValue(attribute, newAttributeValue);
        }
    }
}
