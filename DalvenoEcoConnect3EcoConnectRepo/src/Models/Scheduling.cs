/*
 * A report schedule: which published template goes to which distribution list, between the UTC
 * start and end dates (yyyy-MM-ddTHH:mm:ss.fffZ), on a cron schedule read in CronTimeZone.
 */
namespace Dalveno.EcoConnect3.EcoConnectReportSvc.Models
{
    public class Scheduling
    {
        public long SchedulingId { get; set; }

        public long TemplateId { get; set; }

        public long DistributionListId { get; set; }

        public string Description { get; set; }

        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public string Schedule { get; set; }

        public string CronTimeZone { get; set; }
    }
}
