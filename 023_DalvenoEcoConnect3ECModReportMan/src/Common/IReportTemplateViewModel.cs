/*
 * Declares what a report template view model offers its callers. It exposes template state as
 * settable properties: the current template, data sources, components, page profile and variable.
 * It also declares operations to create, import, save, copy and delete templates and to add
 * components. Behavior lives in implementing classes.
 */
using System.Collections.ObjectModel;
using Dalveno.EcoConnect2.ECCommonProduct.Product.Report;
using Dalveno.EcoConnect.Distribution;
using ReportComponent = Dalveno.EcoConnect3.ECModReportManager.Common.ReportComponent;

namespace Dalveno.EcoConnect3.ECModReportManager.Common
{
    public interface IReportTemplateViewModel 
    {
        bool SaveTemplateSetting(string reportName);
        void ImportReportTemplate(ReportTemplate reportTemplate);
        /// <summary>
        /// Callers that omit the flag get true.
        /// </summary>
        void InitialReportTemplate(bool isCreatTemplate = true);
        void InitialReportTemplates();
        PageProfile UpdatePageProfile();
        void Delete();
        ReportDataSource ReportDataSource { get; set; }
        bool IsCreatReportTemplate { get; set; }
        ReportTemplate ReportTemplate { get; set; }
        ObservableCollection<ReportDataSource> ReportDataSources { get; set; }
        ObservableCollection<ReportComponent> ReportComponents { get; set; }
        ReportDataSource AssociationReport { get; set; }
        PageProfile PageProfile { get; set; }
        void AddReportComponents(ReportComponents componentType);
        ReportVariable ReportVariable { get; set; }
        void CopyCurrentTemple();
    }
}
