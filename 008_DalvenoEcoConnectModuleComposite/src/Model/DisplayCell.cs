/*
 * Cell payload stored as "value#level" so the converters can split display text from risk level.
 */
namespace Dalveno.EcoConnect.Module.CompositeTableSys.Model
{
    public class DisplayCell
    {
        public string DisplayValue { get; set; } = "";
        public int RiskLevel { get; set; }

        public override string ToString()
        {
            return $"{DisplayValue}#{RiskLevel}";
        }
    }
}
