/*
 * A system user as the users service returns it: party id, login name, names and contact details.
 */
namespace Dalveno.EcoConnect.EcoConnectFoundation.Models
{
    public class User
    {
        public long? PartyId { get; set; }

        public string UserName { get; set; }

        public string PreferredName { get; set; }

        public string GivenName { get; set; }

        public string Surname { get; set; }

        public string Email { get; set; }

        public string Phone { get; set; }
    }
}
