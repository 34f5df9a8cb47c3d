/*
 * Works out the local cache folder from the CacheFileLocation app setting and logs the chosen
 * folder once per process. A configured path is made absolute. A missing or blank setting, a path
 * that cannot be resolved, or the literal token {ApplicationData} gives a fixed subfolder of the
 * user's application-data folder.
 */
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using System;
using System.Configuration;
using System.IO;

namespace Dalveno.EcoConnect2.ECCommonServices.Cache
{
    public class CacheLocator
    {
        /// <summary>
        /// Static, so every CacheLocator in the process shares the flag. Once the first
        /// informational message is written, later calls on any instance log neither info nor
        /// errors.
        /// </summary>
        private static bool logged;

        private void TryLogError(string message)
        {
            if (logged)
            {
                return;
            }

            var loggingService = ServiceLocator.Current.GetInstance<ILoggingService>();
            if (loggingService != null)
            {
                loggingService.LogError(message);
            }
        }

        private void TryLogMessage(string message)
        {
            if (logged)
            {
                return;
            }

            var loggingService = ServiceLocator.Current.GetInstance<ILoggingService>();
            if (loggingService != null)
            {
                loggingService.LogInfo(message);
            }

            logged = true;
        }
      
        public string GetCacheFolderLocation()
        {
            var cacheFolderLocation = ConfigurationManager.AppSettings["CacheFileLocation"];

            if (string.IsNullOrWhiteSpace(cacheFolderLocation))
            {
                TryLogError("Cannot find CacheFileLocation settin in app.config.  Substituting default.");
                cacheFolderLocation = "{ApplicationData}";
            }

            // The comparison is exact and case-sensitive, so only the literal token skips path
            // resolution.
            if (!cacheFolderLocation.Equals("{ApplicationData}"))
            {
                try
                {
                    // GetFullPath resolves a relative setting against the current working
                    // directory, so cache run from C:\App becomes C:\App\cache. Invalid path
                    // characters or other failures fall back to the application-data folder.
                    cacheFolderLocation = Path.GetFullPath(cacheFolderLocation);
                    cacheFolderLocation = cacheFolderLocation ?? "";
                }
                catch (Exception)
                {
                    cacheFolderLocation = "{ApplicationData}";
                }
            }
            //if the cacheFolderLocation contains the value, {Application Data} then substitute with that which may be appdata\roaming
            if (cacheFolderLocation.Equals("{ApplicationData}"))
            {
                cacheFolderLocation = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                cacheFolderLocation = cacheFolderLocation + @"\DALVENO\EcoConnect";
            }
            TryLogMessage("Cache file location for this session is: " + cacheFolderLocation);
            return cacheFolderLocation;
        }
    }
}
