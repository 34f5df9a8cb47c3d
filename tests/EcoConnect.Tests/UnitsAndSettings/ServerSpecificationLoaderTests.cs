/*
 * Sets app settings, runs ServerSpecificationLoader.Initialise and checks what it reads: the
 * default server, the REST base URL and the alternative server list. It also checks the built-in
 * default used when the settings are null. WithSettings restores the previous setting values
 * afterwards.
 */
using System.Configuration;
using Dalveno.EcoConnect.Initializer;
using Xunit;

namespace EcoConnect.Tests.UnitsAndSettings;

public class ServerSpecificationLoaderTests
{
    [Fact]
    public void ReadsServersFromSettingsAndSkipsMalformedEntries()
    {
        // Each server entry is wrapped in braces, with name, short name and uri separated by "|".
        var loader = WithSettings(("DefaultServer", "{Local|loc|http://127.0.0.1:5000}"), ("RestfulBaseUrl", "http://127.0.0.1:5000/api"),
            ("AltServerList", "{Test|tst|http://test.local}{malformed}{Backup|http://backup.local}"));

        Assert.Equal(("Local", "loc", "http://127.0.0.1:5000"), (loader.DefaultServerEndpoint.Name, loader.DefaultServerEndpoint.ShortName, loader.DefaultServerEndpoint.Uri));
        Assert.Equal("http://127.0.0.1:5000/api", loader.RestfulBaseUri);
        // "{malformed}" has no separator and is dropped. The two-part Backup entry keeps its name
        // and uri and gets an empty short name.
        Assert.Equal(["Test|tst|http://test.local", "Backup||http://backup.local"], loader.AltServers.Select(s => $"{s.Name}|{s.ShortName}|{s.Uri}"));
    }

    [Fact]
    public void FallsBackToBuiltInDefaultServer()
    {
        // With all three settings null, the loader falls back to its built-in default server and
        // an empty list.
        var loader = WithSettings(("DefaultServer", null), ("RestfulBaseUrl", null), ("AltServerList", null));

        Assert.Equal(("primary.example", "https://primary.example"), (loader.DefaultServerEndpoint.Name, loader.DefaultServerEndpoint.Uri));
        Assert.Empty(loader.AltServers);
    }

    private static ServerSpecificationLoader WithSettings(params (string Key, string Value)[] settings)
    {
        // Current values are saved first so finally can put them back. Initialise runs inside the
        // try, while the test values are in place.
        var saved = settings.Select(s => (s.Key, Value: ConfigurationManager.AppSettings[s.Key])).ToArray();
        try
        {
            foreach (var (key, value) in settings) ConfigurationManager.AppSettings[key] = value;
            var loader = new ServerSpecificationLoader();
            loader.Initialise();
            return loader;
        }
        finally
        {
            foreach (var (key, value) in saved) ConfigurationManager.AppSettings[key] = value;
        }
    }
}
