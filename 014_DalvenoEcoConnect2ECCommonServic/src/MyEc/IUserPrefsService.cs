/*
 * Defines per-user preferences: default speed and temperature unit names, a default export folder
 * that can be read and saved, and a DefaultMapLayers string.
 */
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.Logging;

namespace Dalveno.EcoConnect2.ECCommonServices.MyEc
{
    public interface IUserPrefsService
    {
        string GetDefaultSpeedUnitName();

        string GetDefaultTemperatureUnitName();

        string GetDefaultExportFolder();

        void SaveDefaultExportFolder(string newFolder);

        string DefaultMapLayers { get; set; }
    }
}
