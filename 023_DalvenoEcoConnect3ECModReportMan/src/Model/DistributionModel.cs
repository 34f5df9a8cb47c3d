/*
 * Holds a distribution list's id and name together with its recipients; the constructor starts
 * Recipients as an empty list, so callers can add to it right away.
 */
using System.Collections.Generic;
using Dalveno.EcoConnect.EcoConnectFoundation.Models;

namespace Dalveno.EcoConnect3.ECModReportManager.Model
{
    public class DistributionModel
    {
        public long DistributionListId { get; set; }
        public string DistributionListName { get; set; }

        public List<RecipientModel> Recipients { get; set; }

        public DistributionModel()
        {
            Recipients = new List<RecipientModel>();
        }
    }
}
