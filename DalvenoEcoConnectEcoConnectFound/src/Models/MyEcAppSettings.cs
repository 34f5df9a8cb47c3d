/*
 * A per-user settings record kept on the server under a context key.
 */
namespace Dalveno.EcoConnect.EcoConnectFoundation.Models
{
    public class MyEcAppSettings
    {
        public long AppSettingsId { get; set; }

        public string Context { get; set; }

        public string SettingsData { get; set; }
    }
}
