// Stand-in for the ESRI ArcGIS client credential type, which 018's basic GIS browser imports as the
// namespace ESRI.ArcGIS.Client.IdentityManager and names in a credential callback.
namespace ESRI.ArcGIS.Client.IdentityManager
{
    public class Credential
    {
    }
}
