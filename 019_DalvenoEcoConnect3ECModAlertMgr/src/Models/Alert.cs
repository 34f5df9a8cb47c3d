/*
 * One alert definition as the manager lists and edits it, paired with the recipients its
 * distribution list sends to. A new Alert starts with an empty definition (no conditions, joined
 * by "AND") and no recipients, so the editor can bind to it at once.
 */
using System.Collections.Generic;
using Dalveno.EcoConnect.EcoConnectFoundation.Models;
using Dalveno.EcoConnect3.EcoConnectAlertSvc.Models;

namespace Dalveno.EcoConnect3.ECModAlertMgr.Models
{
    public class Alert
    {
        public AlertDefinition Definition { get; set; } = new AlertDefinition();

        public List<RecipientModel> Recipients { get; set; } = new List<RecipientModel>();
    }
}
