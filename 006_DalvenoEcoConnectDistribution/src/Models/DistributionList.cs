/*
 * A distribution list as the distribution list service stores it: its id, name, type and recipients.
 */
using System.Collections.Generic;
using Dalveno.EcoConnect.EcoConnectFoundation.Models;

namespace Dalveno.EcoConnect.Distribution.Models
{
    public class DistributionList
    {
        public long DistributionListId { get; set; }

        public string Name { get; set; }

        public DistributionListType Type { get; set; }

        public List<RecipientModel> Recipients { get; set; } = new List<RecipientModel>();
    }
}
