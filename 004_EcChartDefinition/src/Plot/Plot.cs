/*
 * Common base for chart plots. It holds value-format and extended-data settings, a data-thinning
 * configuration, a table column collection and a snapshot in BackupData and Rollback that derived
 * plots extend. The thinning setters drive the property grid by flipping BrowsableAttribute flags,
 * so the grid shows the detail fields that fit the current thinning type; properties marked
 * RefreshProperties.All make the grid re-read those flags after an edit. Changes to the column
 * collection are forwarded through TableColumnChanged and recorded in HasTableColChanged.
 * GetDataSourceKeys returns an empty list here and is overridden by plots that read a data source.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;
using System.Collections.Generic;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;
using EcChartDefinition.Table;
using EcChartDefinition.Resources;
using Dalveno.EcoConnect.EcoConnectFoundation;

namespace EcChartDefinition.Plot
{
    [Serializable]
    [XmlRoot(ElementName = "Plot")]
    [CategoryOrderAttribute("Display", 1)]
    [CategoryOrderAttribute("Plot", 2)]
    [CategoryOrderAttribute("Developer Settings", 3)]
    public class Plot : ChartVisual
    {
        [Category("Display")]
        [DisplayName("Show Extended Data")]
        [PropertyOrder(9)]
        [XmlAttribute("ShowExtendedData")]
        public bool ShowExtendedData { get; set; } = true;

        [Category("Display")]
        [DisplayName("Value Format")]
        [PropertyOrder(16)]
        [XmlAttribute("ValueRenderFormat")]
        public string ValueRenderFormat { get; set; } = "0";

        public Plot()
        {
            //Initializing the table defs and setting the events
            TableDefs = new ObservableCollection<TableColDef>();
            TableDefs.CollectionChanged += CollectionChanged;
            // by default thining type is hidden. it will be shown when user enables the thinning
            this.SetAttribute<BrowsableAttribute>(nameof(ThinningType), false, "browsable");
        }

        /// <summary>
        /// The field: target keeps the event's subscriber list out of binary serialization.
        /// </summary>
        [field: NonSerialized]
        public event System.Collections.Specialized.NotifyCollectionChangedEventHandler TableColumnChanged;
        /// <summary>
        /// The column collection and the change flag are runtime state, left out of binary
        /// serialization here and out of XML through XmlIgnore on their properties.
        /// </summary>
        [NonSerialized]
        private ObservableCollection<TableColDef> _tableDefs;
        [NonSerialized]
        private bool _hasChanged;

        /// <summary>
        /// Raises TableColumnChanged with the collection as sender and the original change
        /// arguments, then marks the columns as changed; this class never sets the flag back to
        /// false.
        /// </summary>
        private void CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (TableColumnChanged != null)
            {
                TableColumnChanged(sender, e);
            }

            this.HasTableColChanged = true;
        }

        // Backing variables for the properties
        private bool _enableThinningBackup;
        private bool _showAllSeriesBackup;
        private string _valueFormatBackup;
        [Category("Display")]
        [DisplayName("Enable Data Thinning")]
        [PropertyOrder(2)]
        [RefreshProperties(RefreshProperties.All)]
        [XmlAttribute("EnableThinning")]
        
        public bool EnableThinning
        {
            get
            { return _enableThinning; }
            // The setter first hides all three thinning detail fields, then, with thinning on,
            // reveals those the current ThinningType needs, and finally shows or hides
            // ThinningType itself. Example: turning thinning on with type Statistical shows
            // ThinningCalculationMethod, ThinningTimeIntervalInHours and ThinningType and leaves
            // the frequency hidden; turning it off leaves all four hidden.
            set
            {
                _enableThinning = value;
                this.SetAttribute<BrowsableAttribute>(nameof(SequentialThinningFrequency), false, "browsable");
                this.SetAttribute<BrowsableAttribute>(nameof(ThinningCalculationMethod), false, "browsable");
                this.SetAttribute<BrowsableAttribute>(nameof(ThinningTimeIntervalInHours), false, "browsable");
                if (EnableThinning)
                {
                    SetThinningFieldsVisibility();
                }
                this.SetAttribute<BrowsableAttribute>(nameof(ThinningType), _enableThinning, "browsable");
             
            }
        }
        private bool _enableThinning;

        private ThinningType _thinningType;
        [Category("Display")]
        [Browsable(true)]
        [PropertyOrder(3)]
        [DisplayName("Thinning Type")]
        [RefreshProperties(RefreshProperties.All)]
        [XmlAttribute("ThinningType")]
        public ThinningType ThinningType
        {
            get { return _thinningType; }
            set
            {
                _thinningType = value;
                // The fields are laid out again only while thinning is enabled; with thinning off
                // they stay as the EnableThinning setter left them.
                if (_enableThinning)
                {
                    // The frequency is shown first, and SetThinningFieldsVisibility hides it again
                    // for Statistical and Auto.
                    this.SetAttribute<BrowsableAttribute>(nameof(SequentialThinningFrequency), true, "browsable");
                    SetThinningFieldsVisibility();
                }
            }
        }
        private ThinningType _thinningTypeBackup;

        private int _sequentialThinningFreq = 2;
        [Category("Display")]
        [Browsable(true)]
        [PropertyOrder(4)]
        [DisplayName("Sequential Frequency")]
        [XmlAttribute("SequentialThinningFrequency")]
        public int SequentialThinningFrequency
        {
            get
            {
                return _sequentialThinningFreq;
            }
            set
            {
                // Clamps to the range 2 to 20: for example 0 becomes 2, 25 becomes 20 and 7 is
                // kept. The field starts at the lower bound, 2.
                if (value < 2)
                {
                    _sequentialThinningFreq = 2;
                }
                else if (value > 20)
                {
                    _sequentialThinningFreq = 20;
                }
                else
                {
                    _sequentialThinningFreq = value;
                }
            }
        }
        private int _sequentialThinningFreqBackup;

        [Category("Display")]
        [Browsable(true)]
        [PropertyOrder(4)]
        [DisplayName("Thinning Method")]
        [XmlAttribute("ThinningCalculationMethod")]
        public ThinningCalculationMethod ThinningCalculationMethod
        { get; set; }
        private ThinningCalculationMethod _thinningCalcMethodBackup;

        [Category("Display")]
        [Browsable(true)]
        [PropertyOrder(5)]
        [DisplayName("Time Interval(hours)")]
        [XmlAttribute("ThinningTimeIntervalInHours")]
        public double ThinningTimeIntervalInHours
        { get; set; }
        private double _thinningTimeIntervalInHoursBackup;
        

        [Category("Display")]
        [DisplayName("Show All Series")]
        [PropertyOrder(8)]
        [XmlAttribute("ShowAllSeries")]
        
        public virtual bool ShowAllSeries { get; set; }
        // Backing variables for the properties
        private bool _showExtendedDataBackup;
        /// <summary>
        /// Hidden from the grid and marked XmlIgnore, so the columns are not written to XML with
        /// the plot.
        /// </summary>
        [Browsable(false)]
        [Category("Developer Settings")]
        [DisplayName("Table Columns")]
        [PropertyOrder(20)]
        [XmlIgnore]
        [RefreshProperties(RefreshProperties.Repaint)]
        [Editor(typeof(CollectionEditor), typeof(CollectionEditor))]
        public ObservableCollection<TableColDef> TableDefs
        {
            get
            {
                return _tableDefs;
            }
            set
            {
                _tableDefs = value;
            }
        }
        [Browsable(false)]
        [XmlIgnore]
        public bool HasTableColChanged
        {
            get
            {
                return _hasChanged;
            }
            set
            {
                _hasChanged = value;
            }
        }


        public virtual List<string> GetDataSourceKeys()
        {
            // A plain plot has no data source keys, so each call returns a new empty list;
            // SingleNumericPlot overrides this with its one key.
            return new List<string>();
        }


        public override void BackupData()
        {
            // The base values are captured first, then the thinning and display settings of this
            // class.
            base.BackupData();
            _thinningType = ThinningType;
            // Assigning EnableThinning to itself reruns its setter, which refreshes the browsable
            // flags of the thinning fields to match the current settings.
            EnableThinning = EnableThinning;
            _enableThinningBackup = EnableThinning;
            _showAllSeriesBackup = ShowAllSeries;
            _valueFormatBackup = ValueRenderFormat;
            _thinningTypeBackup = ThinningType;
            _thinningCalcMethodBackup = ThinningCalculationMethod;
            _thinningTimeIntervalInHoursBackup = ThinningTimeIntervalInHours;
            // Copies the field directly; it only ever receives clamped values through the setter
            // or its starting value of 2.
            _sequentialThinningFreqBackup = _sequentialThinningFreq;
            _showExtendedDataBackup = ShowExtendedData;
        }

        public override void Rollback()
        {
            base.Rollback();
            // EnableThinning is restored before ThinningType. The EnableThinning setter lays out
            // the fields using the type still in place, and the later ThinningType setter, when
            // thinning is enabled, lays them out again for the restored type.
            EnableThinning = _enableThinningBackup;
            ShowAllSeries = _showAllSeriesBackup;
            ValueRenderFormat = _valueFormatBackup;
            ThinningType = _thinningTypeBackup;
            ThinningCalculationMethod = _thinningCalcMethodBackup;
            ThinningTimeIntervalInHours = _thinningTimeIntervalInHoursBackup;
            // Writes the field directly and skips the clamp; the backup was read from this same
            // field.
            _sequentialThinningFreq = _sequentialThinningFreqBackup;
            ShowExtendedData = _showExtendedDataBackup;
        }

        /// <summary>
        /// Sets the browsable flags of the three thinning detail fields for the current
        /// ThinningType: Sequential shows only the frequency, Statistical shows the method and time
        /// interval, and Auto shows none. A type not named in the switch leaves the flags as they
        /// are.
        /// </summary>
        private void SetThinningFieldsVisibility()
        {
            switch (this.ThinningType)
            {
                case Resources.ThinningType.Sequential:
                    {
                        this.SetAttribute<BrowsableAttribute>(nameof(SequentialThinningFrequency), true, "browsable");
                        this.SetAttribute<BrowsableAttribute>(nameof(this.ThinningCalculationMethod), false, "browsable");
                        this.SetAttribute<BrowsableAttribute>(nameof(this.ThinningTimeIntervalInHours), false, "browsable");
                        break;
                    }
                case Resources.ThinningType.Statistical:
                    {
                        this.SetAttribute<BrowsableAttribute>(nameof(this.SequentialThinningFrequency), false, "browsable");
                        this.SetAttribute<BrowsableAttribute>(nameof(this.ThinningCalculationMethod), true, "browsable");
                        this.SetAttribute<BrowsableAttribute>(nameof(this.ThinningTimeIntervalInHours), true, "browsable");
                        break;
                    }
                case Resources.ThinningType.Auto:
                    {
                        this.SetAttribute<BrowsableAttribute>(nameof(this.SequentialThinningFrequency), false, "browsable");
                        this.SetAttribute<BrowsableAttribute>(nameof(this.ThinningCalculationMethod), false, "browsable");
                        this.SetAttribute<BrowsableAttribute>(nameof(this.ThinningTimeIntervalInHours), false, "browsable");
                        break;
                    }
            }
        }
    }
}
