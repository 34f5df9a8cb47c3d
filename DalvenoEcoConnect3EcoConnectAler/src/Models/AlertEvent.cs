/*
 * One raised alert: its definition, message, time and acknowledgement, with the evaluation of
 * each condition behind it. IsOwner is worked out on the client and never sent.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dalveno.EcoConnect3.EcoConnectAlertSvc.Models
{
    public class AlertEvent
    {
        public long EventId { get; set; }

        public long AlertDefinitionId { get; set; }

        public string EventName { get; set; }

        public DateTime EventTime { get; set; }

        public string LongMessageHeader { get; set; }

        public string LongMessage { get; set; }

        public bool HasAcknowledged { get; set; }

        [JsonIgnore]
        public bool IsOwner { get; set; }

        public List<ConditionEvaluationResult> ConditionResults { get; set; }
    }

    public class ConditionEvaluationResult
    {
        public long AlertConditionId { get; set; }

        public long ProductId { get; set; }

        public DateTime? LastEvalStart { get; set; }

        public DateTime? LastEvalEnd { get; set; }

        public DateTime? LastForecastAnalysisTime { get; set; }
    }
}
