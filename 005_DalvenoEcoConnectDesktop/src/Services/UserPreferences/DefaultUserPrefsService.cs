/*
 * Keeps the user's display, unit and map-layer preferences in memory and stores them on the server
 * as one XML record under the "EcApp" context, with the export folder kept in a second record
 * under "EcAppExportFolder". The constructor starts LoadSettings without awaiting it. LoadSettings
 * fills the in-memory PrefsSerialObject from the server or from built-in defaults, raises
 * SettingsReloaded, and then starts the export folder load. Property setters change only memory,
 * except the map layer, which saves at once; other changes reach the server only when
 * PersistSettings is called.
 */
using FirstFloor.ModernUI.Presentation;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect.EcoConnectFoundation.Models;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using Dalveno.EcoConnect.EcoConnectMyEcSvc;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect2.ECCommonServices.MyEc;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Xml.Serialization;

namespace Dalveno.EcoConnectDesktop.Services.UserPreferences
{
    public class DefaultUserPrefsService : NotifyPropertyChanged, IUserPrefsService
    {
        /// <summary>
        /// Set once defaults have been created, so a later failed load keeps the current values
        /// instead of resetting them.
        /// </summary>
        private bool _firstUpdateComplete;
        private bool _isValid;
        /// <summary>
        /// Single in-memory copy of all preferences; the public properties read and write it, and
        /// ToXmlString serializes it whole.
        /// </summary>
        private PrefsSerialObject _data = new PrefsSerialObject();
        private string _validityMessage = "";

        /// <summary>
        /// Copies the preference fields one by one. A field added to PrefsSerialObject but not here
        /// is still written by ToXmlString but is dropped by FromXmlString, UpdateLocalPrefs and
        /// GetSerializableData.
        /// </summary>
        private void CopySettings(PrefsSerialObject destination, PrefsSerialObject source)
        {
            destination.DefaultWkspcThemeName = source.DefaultWkspcThemeName;
            destination.DefaultAppTheme = source.DefaultAppTheme;
            destination.DefaultFontSize = source.DefaultFontSize;
            destination.DefaultAccentColor = source.DefaultAccentColor;
            destination.DefaultSpeedUnitName = source.DefaultSpeedUnitName;
            destination.DefaultTempUnitName = source.DefaultTempUnitName;
            destination.DefaultExportFolder = source.DefaultExportFolder;
            destination.DefaultMapLayer = source.DefaultMapLayer;
        }

        /// <summary>
        /// Server record holding the XML of all preferences; LoadSettings replaces it with the
        /// server's copy when there is one.
        /// </summary>
        [XmlIgnore] private MyEcAppSettings _settings = new MyEcAppSettings { Context = "EcApp" };

        /// <summary>
        /// Server record holding only the export folder path as plain text.
        /// </summary>
        [XmlIgnore] private MyEcAppSettings _exportFolderSettings = new MyEcAppSettings { Context = "EcAppExportFolder" };

        public static readonly Uri DarkThemeSource = new Uri("/FirstFloor.ModernUI;component/Assets/ModernUI.Dark.xaml", UriKind.Relative);

        public static readonly Uri LightThemeSource = new Uri("/FirstFloor.ModernUI;component/Assets/ModernUI.Light.xaml", UriKind.Relative);

        public static readonly string DarkThemeName = "dark";

        public static readonly string LightThemeName = "light";

        public DefaultUserPrefsService()
        {
            // Load persisted settings, or default if new
            _ = LoadSettings();
        }

        /// <summary>
        /// Returns a detached copy, so edits to it leave the live preferences alone until passed
        /// back through UpdateLocalPrefs.
        /// </summary>
        public PrefsSerialObject GetSerializableData()
        {
            var so = new PrefsSerialObject();
            CopySettings(so, _data);
            return so;
        }

        /// <summary>
        /// Replaces all preferences and raises SettingsReloaded, without PropertyChanged for the
        /// single properties and without saving to the server.
        /// </summary>
        public void UpdateLocalPrefs(PrefsSerialObject localPrefs)
        {
            CopySettings(_data, localPrefs);
            InvokeSettingsUpdated();
        }

        /// <summary>
        /// The copy into _data runs only after deserializing succeeds, so malformed XML leaves the
        /// current preferences unchanged and surfaces as a wrapped exception.
        /// </summary>
        public void FromXmlString(string xml)
        {
            try
            {
                PrefsSerialObject settings;
                using (var sr = new StringReader(xml))
                {
                    var xmlSerializer = new XmlSerializer(typeof(PrefsSerialObject));
                    settings = (PrefsSerialObject)xmlSerializer.Deserialize(sr);
                }

                CopySettings(_data, settings);
            }
            catch (Exception e)
            {
                throw new Exception("Unable to deserialise settings.", e);
            }
        }

        public string ToXmlString()
        {
            try
            {
                var xs = new XmlSerializer(typeof(PrefsSerialObject));
                var sw = new StringWriter();
                xs.Serialize(sw, _data);
                return sw.ToString();
            }
            catch (Exception e)
            {
                throw new Exception("Unable to serialise workspace.", e);
            }
        }

        [XmlIgnore] private string ExportFolder { get; set; }

        /// <summary>
        /// Starts from the user's Documents folder. A server record, when present, overrides it;
        /// when none exists, one holding that default is created on the server. Any failure is
        /// logged and leaves the Documents path in place. Being async void, its caller does not
        /// wait for it.
        /// </summary>
        private async void LoadExportFolderSettings()
        {
            ExportFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            try
            {
                var exportFolder = await EcoConnectMyEcService.GetMyEcAppSettings(_exportFolderSettings.Context);
                // If the server settings are not null, override default values
                if (exportFolder != null)
                {
                    _exportFolderSettings = exportFolder;
                    ExportFolder = _exportFolderSettings.SettingsData;
                    return;
                }

                _exportFolderSettings.SettingsData = ExportFolder; // Initialise exportFolder settings on database
                _exportFolderSettings.AppSettingsId = 0;
                _exportFolderSettings.Context = "EcAppExportFolder";

                var result = await EcoConnectMyEcService.SaveMyEcAppSettings(_exportFolderSettings);
                _exportFolderSettings = result;
            }
            catch (Exception e)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>().LogException(e, "Unable to load export folder settings, using defaults.");
            }
        }

        /// <summary>
        /// Saves the current ExportFolder; errors are ignored, so the in-memory folder keeps the
        /// new value even when the server save fails.
        /// </summary>
        private async void PersistExportFolderSettings()
        {
            try
            {
                _exportFolderSettings.SettingsData = ExportFolder; // Update cloud database
                _exportFolderSettings = await EcoConnectMyEcService.SaveMyEcAppSettings(_exportFolderSettings);
            }
            catch (Exception e)
            {
                //ignore
            }
        }

        /// <summary>
        /// Writes all preferences as one XML string into the "EcApp" record and saves it; a null
        /// reply from the server resets the record id to 0.
        /// </summary>
        public async Task PersistSettings()
        {
            try
            {
                var workspaceXmlString = ToXmlString();
                _settings.SettingsData = workspaceXmlString;
                var result = await EcoConnectMyEcService.SaveMyEcAppSettings(_settings);
                if (result == null)
                {
                    _settings.AppSettingsId = 0;
                }
                else
                {
                    _settings = result;
                }
            }
            catch (Exception e)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>().LogException(e, "Unable to save settings.");
            }
        }

        /// <summary>
        /// Callers may await this, but the export folder load it starts at the end is not awaited.
        /// </summary>
        public async Task LoadSettings()
        {
            // Records whether preferences were set in this call, from the server or from defaults;
            // only then is SettingsReloaded raised.
            bool done = false;

            try
            {
                var settings = await EcoConnectMyEcService.GetMyEcAppSettings(_settings.Context);
                if (settings != null)
                {
                    _settings = settings;
                    FromXmlString(_settings.SettingsData);
                    done = true;
                }
            }
            catch (Exception e)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>().LogException(e, "Unable to load settings.");
                done = false;
            }

            // Defaults are applied only on the first failed or empty load; a later failure keeps
            // the current values and raises no event.
            if (!done && !_firstUpdateComplete)
            {
                CreateDefaultSettings();
                _firstUpdateComplete = true;
                done = true;
            }

            if (done)
            {
                InvokeSettingsUpdated();
            }

            LoadExportFolderSettings();
        }

        /// <summary>
        /// Sets the built-in defaults through the public properties, each raising PropertyChanged,
        /// and gives _settings a fresh "EcApp" record with id 0. A new PrefsSerialObject already
        /// holds "Stations Layer", so the map-layer assignment normally meets the equality check
        /// and saves nothing.
        /// </summary>
        private void CreateDefaultSettings()
        {
            DefaultWkspcThemeName = "Metro";
            // The theme is stored by display name, so this stores "light" and the getter maps it
            // back to this class's light theme source.
            DefaultAppTheme = new Link { DisplayName = "light", Source = AppearanceManager.LightThemeSource };
            DefaultFontSize = "large";
            DefaultAccentColor = Color.FromArgb(255, 27, 161, 226);
            DefaultSpeedUnitName = "Kilometre per hour";
            DefaultTempUnitName = "Celsius";
            DefaultMapLayers = "Stations Layer";
            _settings = new MyEcAppSettings { Context = "EcApp", AppSettingsId = 0, };
        }

        public event EventHandler SettingsReloaded;

        /// <summary>
        /// Public so callers that change preferences can announce it; handlers run synchronously on
        /// the calling thread.
        /// </summary>
        public void InvokeSettingsUpdated()
        {
            if (SettingsReloaded != null)
            {
                SettingsReloaded(this, EventArgs.Empty);
            }
        }

        [XmlIgnore]
        public string DefaultWkspcThemeName
        {
            get => _data.DefaultWkspcThemeName;
            set
            {
                _data.DefaultWkspcThemeName = value;
                OnPropertyChanged(nameof(DefaultWkspcThemeName));
            }
        }

        [XmlIgnore]
        public Link DefaultAppTheme
        {
            // Only the exact, case-sensitive name "dark" yields the dark theme; any other stored
            // name, such as "Dark", yields light.
            get
            {
                if (DarkThemeName.Equals(_data.DefaultAppTheme))
                {
                    return new Link { DisplayName = DarkThemeName, Source = DarkThemeSource };
                }
                return new Link { DisplayName = LightThemeName, Source = LightThemeSource };

            }
            set
            {
                // A null value leaves the stored name as it was but still raises PropertyChanged.
                if (value != null)
                {
                    _data.DefaultAppTheme = value.DisplayName;
                }

                OnPropertyChanged(nameof(DefaultAppTheme));
            }
        }

        [XmlIgnore]
        public string DefaultFontSize
        {
            get => _data.DefaultFontSize;
            set
            {
                _data.DefaultFontSize = value;
                OnPropertyChanged(nameof(DefaultFontSize));
            }
        }

        [XmlIgnore]
        public Color DefaultAccentColor
        {
            get => _data.DefaultAccentColor;
            set
            {
                _data.DefaultAccentColor = value;
                OnPropertyChanged(nameof(DefaultAccentColor));
            }
        }

        [XmlIgnore]
        public string DefaultSpeedUnitName
        {
            get => _data.DefaultSpeedUnitName;
            set
            {
                _data.DefaultSpeedUnitName = value;
                OnPropertyChanged(nameof(DefaultSpeedUnitName));
            }
        }

        [XmlIgnore]
        public string DefaultTempUnitName
        {
            get => _data.DefaultTempUnitName;
            set
            {
                _data.DefaultTempUnitName = value;
                OnPropertyChanged(nameof(DefaultTempUnitName));
            }
        }

        [XmlIgnore]
        public string DefaultMapLayers
        {
            get => _data.DefaultMapLayer;
            // The equality check skips both the notification and the server save when the layer is
            // unchanged; a new value is saved immediately.
            set
            {
                if (_data.DefaultMapLayer == value)
                {
                    return;
                }

                _data.DefaultMapLayer = value;
                OnPropertyChanged(nameof(DefaultMapLayers));
                _ = PersistSettings();
            }
        }

        [XmlIgnore]
        public bool IsValid
        {
            get => _isValid;
            set { _isValid = value; }
        }

        [XmlIgnore]
        public string ValidityMessage { get=>_validityMessage; set { _validityMessage = value;} }

        public string GetDefaultSpeedUnitName()
        {
            return DefaultSpeedUnitName;
        }

        public string GetDefaultTemperatureUnitName()
        {
            return DefaultTempUnitName;
        }

        /// <summary>
        /// Returns the folder from the separate export-folder record, not DefaultExportFolder from
        /// the preferences XML; it stays null until LoadSettings reaches the export folder load.
        /// </summary>
        public string GetDefaultExportFolder()
        {
            return ExportFolder;
        }

        /// <summary>
        /// Updates memory at once and starts a server save that is not awaited.
        /// </summary>
        public void SaveDefaultExportFolder(string newFolder)
        {
            ExportFolder = newFolder;
            PersistExportFolderSettings();
        }
    }

    /// <summary>
    /// XML shape of the stored preferences; the root and element names are the stored format, so
    /// renaming them stops existing records from loading into those fields.
    /// </summary>
    [Serializable]
    [XmlRoot("UserPrefs-EC3-1.0")]
    [XmlInclude(typeof(Color))]
    public class PrefsSerialObject
    {
        /// <summary>
        /// XmlSerializer runs this constructor before reading elements, so a record without
        /// DefMapLayer still gets "Stations Layer".
        /// </summary>
        public PrefsSerialObject()
        {
            DefaultMapLayer = "Stations Layer";
        }

        [XmlElement("DefWkspcThemeName")]
        public string DefaultWkspcThemeName { get; set; }

        [XmlElement("DefAppThemeName")]
        public string DefaultAppTheme { get; set; }

        [XmlElement("DefFontSize")]
        public string DefaultFontSize { get; set; }

        [XmlElement("DefAccentColor")]
        public Color DefaultAccentColor { get; set; }

        [XmlElement("DefSpeedUnitName")]
        public string DefaultSpeedUnitName { get; set; }

        [XmlElement("DefTempUnitName")]
        public string DefaultTempUnitName { get; set; }

        [XmlElement("DefExportFolder")]
        public string DefaultExportFolder { get; set; }

        [XmlElement("DefMapLayer")]
        public string DefaultMapLayer { get; set; }
    }
}
