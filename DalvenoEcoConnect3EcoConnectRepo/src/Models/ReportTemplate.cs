/*
 * One stored version of a report template: a template id may have a draft row (no
 * PublishedDate) and a published row. Template holds the report document XML.
 */
namespace Dalveno.EcoConnect3.EcoConnectReportSvc.Models
{
    public class ReportTemplate
    {
        public long ReportTemplateId { get; set; }

        public string TemplateName { get; set; }

        public string Template { get; set; }

        public string PublishedDate { get; set; }

        public string Description { get; set; }

        public long? ShareListId { get; set; }

        /// <summary>The user name of the template's owner.</summary>
        public string Owner { get; set; }
    }
}
