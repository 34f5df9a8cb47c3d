/*
 * A user picked as a message recipient: a display name, which contact routes are enabled, and
 * whether the user is selected in a list.
 */
namespace Dalveno.EcoConnect.EcoConnectFoundation.Models
{
    public class RecipientModel : User
    {
        public string Name { get; set; }

        public bool EmailEnabled { get; set; }

        public bool MobileEnabled { get; set; }

        public bool UserEnabled { get; set; }

        public bool IsSelected { get; set; }
    }
}
