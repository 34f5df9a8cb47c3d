/*
 * Adds a report template name to the report service's Scheduling type.
 */
using Dalveno.EcoConnect3.EcoConnectReportSvc.Models;

namespace Dalveno.EcoConnect3.ECModReportManager.Model;

public class SchedulingModel : Scheduling
{
    public string ReportTemplateName { get; set; }
}
