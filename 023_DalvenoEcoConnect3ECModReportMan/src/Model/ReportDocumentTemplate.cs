/*
 * XML root for a whole report template: a list of ReportDocument pages, started empty so pages can
 * be added without a null check.
 */
using System.Xml.Serialization;

namespace Dalveno.EcoConnect3.ECModReportManager.Model;

[Serializable]
[XmlRoot(ElementName = "ReportDocumentTemlate")]
public class ReportDocumentTemplate
{
    public ReportDocumentTemplate()
    {
        ReportDocuments = [];
    }
    
    [XmlArrayItem("ReportDocument", typeof(ReportDocument))]
    public List<ReportDocument> ReportDocuments { get; set; }
}
