using System;

namespace EcoConnectUserSvc.Models
{
    public class VersionInfo
    {
        /// <summary>
        /// The latest version of the  ECD
        /// </summary>
        public Version LatestVersion { get; set; }

        /// <summary>
        /// The date of the latest version released
        /// </summary>
        public DateTime ReleaseDate { get; set; }

        /// <summary>
        /// Minimum version that is required (aka, you need to have this specific version at least to do your job)
        /// </summary>
        public Version MinimumRequiredVersion { get; set; }

        /// <summary>
        /// Check whether new version is available (LatestVersion > currentVersion)
        /// </summary>
        /// <param name="currentVersion">The current version of the app</param>
        /// <returns></returns>
        public bool IsNewVersionAvailable(Version currentVersion)
        {
            return LatestVersion > currentVersion;
        }

        /// <summary>
        /// Check whether new version has higher build version than the current version (MinVersionRequired > currentVersion)
        /// </summary>
        /// <param name="currentVersion">The current version of the app</param>
        /// <returns></returns>
        public bool IsMinimumVersionRequired(Version currentVersion)
        {
            return MinimumRequiredVersion > currentVersion;
        }

        /// <summary>
        /// Is software update available?
        /// </summary>
        /// <param name="currentVersion">The current version of the app</param>
        /// <returns></returns>
        public bool IsUpdateAvailable(Version currentVersion)
        {
            return IsNewVersionAvailable(currentVersion) || IsMinimumVersionRequired(currentVersion);
        }
    }
}
