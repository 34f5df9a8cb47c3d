/*
 * What the save dialog names: a schedule, a distribution list or a report template.
 */
namespace Dalveno.EcoConnect.Distribution.Models
{
    public enum SaveUiModel
    {
        Schedule,
        DistributionList,
        Template
    }
}
