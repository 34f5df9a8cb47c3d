/*
 * Runs three HTTP tasks that send no credentials: an echo health check against the server, reading
 * release details from a page into VersionInfo, and downloading an update archive to disk.
 * SetServerUri is an instance override, but it fills the static _uri that EchoTest reads, so it
 * must run before EchoTest is called. EchoTest and DownloadZipFileAsync get their clients from
 * ConstructHttpClient, which adds the app-id header cached in _version. GetVersionInfo uses a
 * plain HttpClient with no extra headers.
 */
using Dalveno.EcoConnect2.ECWebServiceLocator;
using System;
using System.Net.Http;
using System.ServiceModel;
using System.Threading.Tasks;
using EcoConnectUserSvc.Models;
using HtmlAgilityPack;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace EcoConnectUserSvc
{
    /// <summary>
    /// Eco Connect service provides for channel methods for http calls. 
    /// </summary>
    public class EcoConnectHealthCheckService : MintakaServerClient
    {
        private static string _uri;
        private static string _version;
        public override void SetServerUri(string uri, string restfulBaseUrl)
        {
            base.SetServerUri(uri, restfulBaseUrl);
            // For uri "srv" and restfulBaseUrl "api" this gives "srv/api/echotest/healthcheck".
            _uri = uri + "/" + restfulBaseUrl + "/echotest/healthcheck";
        }

        public static async Task<string> EchoTest()
        {
            try
            {
                using (HttpClient reqClient = ConstructHttpClient())
                {
                    return await reqClient.GetStringAsync(_uri).ConfigureAwait(false);
                }
            }
            catch (CommunicationException cex)
            {
                HandleCommonCommsException<EcoConnectHealthCheckService>(cex);
            }
            // Reached only when HandleCommonCommsException returns instead of throwing.
            return null;
        }

        /// <summary>
        /// This method will get the date of latest release from website, and see if a new version is available
        /// </summary>
        /// <returns></returns>
        public static async Task<VersionInfo> GetVersionInfo()
        {
            string versionCheckLink = ConfigurationManager.AppSettings["VersionCheckLink"];
            // A missing or empty setting returns null rather than an empty VersionInfo.
            if (string.IsNullOrEmpty(versionCheckLink))
            {
                return null;
            }
            HtmlDocument htmlDoc = new HtmlDocument();
            if (versionCheckLink.StartsWith("https://"))
            {
                using HttpClient client = new HttpClient();
                var response = await client.GetAsync(versionCheckLink).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();
                var html = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                htmlDoc.LoadHtml(html);
            }
            else
            {
                htmlDoc.Load(versionCheckLink);
            }
            var mainBody = htmlDoc.DocumentNode.SelectSingleNode("//body");
            if (string.IsNullOrEmpty(mainBody?.InnerHtml))
            {
                return null;
            }

            // Only the exact text <br> becomes a line break, so a variant such as <br/> does not
            // split lines; blank entries are dropped.
            var lines = mainBody.InnerHtml.Replace("<br>", "\n").Split('\n', StringSplitOptions.RemoveEmptyEntries);

            VersionInfo verInfo = new VersionInfo();
            foreach (string line in lines)
            {
                // There must be exactly two non-empty parts, so "Latest Version: 2.4.0" gives key
                // "Latest Version" and value "2.4.0". Lines with no colon, or with a second colon,
                // are skipped.
                var keyVal = line.Trim().Split(':', StringSplitOptions.RemoveEmptyEntries);
                if (keyVal.Length != 2)
                {
                    continue;
                }

                switch (keyVal[0].Trim())
                {
                    case "Latest Version":
                        // Version.Parse throws on malformed text, so a bad Latest Version line
                        // ends the whole call. The TryParse cases below instead leave the property
                        // at its default.
                        verInfo.LatestVersion = Version.Parse(keyVal[1].Trim());
                        break;
                    case "Release Date":
                        // Expects a one- or two-digit day, a three-letter English month
                        // abbreviation and a four-digit year.
                        if (DateTime.TryParseExact(keyVal[1].Trim(), "d MMM yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None,
                                out DateTime releaseDate))
                        {
                            verInfo.ReleaseDate = releaseDate;
                        }
                        break;
                    case "Minimum Version Required":
                        if(Version.TryParse(keyVal[1].Trim(), out var minVer))
                        {
                            verInfo.MinimumRequiredVersion = minVer;
                        }
                        break;
                }
            }

            return verInfo;
        }

        /// <summary>
        /// Download zip file to the specified destination path.
        /// </summary>
        /// <param name="url">The source url</param>
        /// <param name="destinationPath">Destination path to save the file</param>
        /// <returns></returns>
        public static async Task DownloadZipFileAsync(string url, string destinationPath)
        {
            using var client = ConstructHttpClient();
            using var responseStream = await client.GetAsync(url).ConfigureAwait(false);
            // The status is checked before the FileStream is opened, so a failed request leaves
            // any existing file at destinationPath unchanged.
            responseStream.EnsureSuccessStatusCode();
            // FileMode.Create overwrites an existing file, and FileShare.None shuts out other
            // handles until the copy ends.
            await using var fileStream = new FileStream(destinationPath, FileMode.Create, FileAccess.Write, FileShare.None);
            await responseStream.Content.CopyToAsync(fileStream).ConfigureAwait(false);
        }

        /// <summary>
        /// Create http client to the web endpoint
        /// </summary>
        /// <returns></returns>
        private static HttpClient ConstructHttpClient()
        {
            var reqClient = new HttpClient();
            if (string.IsNullOrEmpty(_version))
            {
                _version = $"ECD {Assembly.GetEntryAssembly()?.GetName().Version}";
            }
            reqClient.DefaultRequestHeaders.Add("x-dalveno-app-id", _version);

            return reqClient;
        }
    }
}
