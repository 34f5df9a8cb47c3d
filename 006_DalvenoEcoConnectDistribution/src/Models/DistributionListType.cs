/*
 * What a distribution list is for: the recipients reports go to, the users a template is shared
 * with, or recipients in general.
 */
namespace Dalveno.EcoConnect.Distribution.Models
{
    public enum DistributionListType
    {
        Report,
        Template,
        Recipient
    }
}
