/*
 * The condition editor: name and description, the product picked through the manager's product
 * selector, then the threshold (direction, value, unit and delay), and save or cancel.
 */
namespace Dalveno.EcoConnect3.ECModAlertMgr.Components.Editor
{
    public partial class ConditionEditor
    {
        public ConditionEditor()
        {
            InitializeComponent();
        }
    }
}
