/*
 * An alert definition: its owner, the conditions joined by ConditionExpression, the action that
 * sends it to a distribution list and the message template. A new definition starts with no
 * conditions joined by "AND".
 */
using System.Collections.Generic;

namespace Dalveno.EcoConnect3.EcoConnectAlertSvc.Models
{
    public class AlertDefinition
    {
        public long AlertDefinitionId { get; set; }

        public string Name { get; set; }

        public long OwnerPartyId { get; set; }

        public List<AlertCondition> Conditions { get; set; } = new List<AlertCondition>();

        public string ConditionExpression { get; set; } = "AND";

        public bool? SyncedFromM2 { get; set; }

        public AlertAction DefaultAction { get; set; }

        public MessageTemplate MessageTemplate { get; set; }
    }

    public class AlertAction
    {
        public long ActionItemId { get; set; }

        public long DistributionListId { get; set; }
    }

    public class MessageTemplate
    {
        public long MessageTemplateId { get; set; }
    }

    public class AlertCondition
    {
        public long ConditionId { get; set; }

        public int Index { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public long ProductId { get; set; }

        /// <summary>
        /// "THRESHOLD" or "ACCUMULATION".
        /// </summary>
        public string Discriminator { get; set; }

        public bool? TriggerIfOver { get; set; }

        public double? Threshold { get; set; }

        public long? DelayInSeconds { get; set; }

        public long? MeasureId { get; set; }

        public int SequenceNumber { get; set; }

        public string M2UnitOfMeasure { get; set; }
    }
}
