/*
 * Contract for items placed by a horizontal and a vertical alignment.
 */
namespace EcChartDefinition.Resources
{
    public interface Alignable
    {
        HAlignmentType HAlignment { get; set; }
        VAlignmentType VAlignment { get; set; }
    }
}
