/*
 * Wraps the static report service calls behind one lazily created instance, whose private
 * constructor first makes sure the report service module is registered with the web service module
 * locator. Because that constructor is private, callers must go through GetInstance. Template
 * reads fetch every stored version of a template and pick either the draft, which has an empty
 * PublishedDate, or the published one. Listing groups all versions by template id and tags or
 * filters the names by draft status. Saves, deletes and schedule operations are forwarded to the
 * service unchanged.
 */
using Dalveno.EcoConnect2.ECWebServiceLocator;
using Dalveno.EcoConnect3.ECModReportManager.Model;
using Dalveno.EcoConnect3.EcoConnectReportSvc;
using Dalveno.EcoConnect3.EcoConnectReportSvc.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;

namespace Dalveno.EcoConnect3.ECModReportManager.Report
{
    public class ReportServiceAdaptor
    {
        private static ReportServiceAdaptor _instance;

        /// <summary>
        /// Get the singleton instance of ReportServiceAdaptor class; If it's the first time to use,
        /// the 'ReportService' module would be registered and initialized.
        /// </summary>
        /// <returns> the instance of ReportServiceAdaptor </returns>
        public static ReportServiceAdaptor GetInstance()
        {
            // The first call runs the constructor and registers the service module. If that
            // throws, _instance stays null, so the next call tries again.
            return _instance ?? (_instance = new ReportServiceAdaptor());
        }

        public async Task<ReportTemplate> GetTemplate(long templateId, ReportTemplateMode mode)
        {
            // A template id can map to several rows, such as a published version and a draft
            // version.
            List<ReportTemplate> templates = await EcoConnectReportService.GetTemplateById(templateId);

            switch (mode)
            {
                case ReportTemplateMode.EditMode:
                    //always show draft one firstly when editing
                    return templates.SingleOrDefault(t => string.IsNullOrEmpty(t.PublishedDate))
                           ??
                           templates.FirstOrDefault();
                case ReportTemplateMode.PublishMode:
                    // Returns the single row that has a PublishedDate, or null if none exists.
                    return templates.SingleOrDefault(t => !string.IsNullOrEmpty(t.PublishedDate));
            }

            // Reached for any mode other than EditMode or PublishMode.
            return null;
        }


        public async Task<ReportTemplate> GetPublishedTemplateAsAdmin(long templateId)
        {
            return await EcoConnectReportService.GetPublishedTemplateByIdAsAdmin(templateId);
        }

        public async Task<Dictionary<long, string>> GetTemplateIdAndNameWithStatus(ReportTempleteStatus specifyStatus = ReportTempleteStatus.None)
        {
            var results = new Dictionary<long, string>();

            var allTemplates = await EcoConnectReportService.GetAllTemplates();
            foreach (var grouping in allTemplates.GroupBy(t => t.ReportTemplateId))
            {
                // Any draft row marks the whole group "D". A template with both a published and a
                // draft version is therefore listed as "Name (D)", and only groups without a draft
                // get "P".
                string flag = grouping.SingleOrDefault(t => string.IsNullOrEmpty(t.PublishedDate)) == null ? "P" : "D";
                // The name comes from whichever version is first in the group, so the draft name
                // and the published name can differ.
                var template = grouping.FirstOrDefault();
                if (template != null)
                {
                    switch (specifyStatus)
                    {
                        case ReportTempleteStatus.None:
                            //add name with status directly
                            results.Add(grouping.Key, template.TemplateName + " (" + flag + ")");
                            break;
                        case ReportTempleteStatus.Published:
                            //add name without flag if published
                            if (flag == "P")
                            {
                                results.Add(grouping.Key, template.TemplateName);
                            }
                            break;
                        case ReportTempleteStatus.Draft:
                            if (flag == "D")
                            {
                                results.Add(grouping.Key, template.TemplateName);
                            }
                            break;
                    }
                }
            }
            return results;
        }

        public Task<Dictionary<long, string>> GetTemplateIdAndNames()
        {
            return EcoConnectReportService.GetTemplateIdAndNames();
        }

        /// <summary>
        /// set publish date to publish and save, otherwise save modification of template shares as draft
        /// </summary>
        public async Task<long?> SaveTemplate(string name, string description, string template, long? templateId,
            DateTime? publishDateTime, long? shareListId)
        {
          // Arguments are passed by position, and the service receives the template text before
          // the description.
          return  await EcoConnectReportService.SaveReportTemplate(name, template, description, templateId, publishDateTime, shareListId);
        }

        public async Task DeleteTemplate(long templateId)
        {
            await EcoConnectReportService.DeleteTemplate(templateId);
        }

        public async Task<List<Scheduling>> GetAllSchedulings()
        {
            return await EcoConnectReportService.GetAllSchedulings();
        }

        public async Task SaveScheduling(Scheduling schedulingModel)
        {
            await EcoConnectReportService.SaveScheduling(schedulingModel);
        }

        public async Task DeleteScheduling(long schedulingId)
        {
            await EcoConnectReportService.DeleteScheduling(schedulingId);
        }

        private ReportServiceAdaptor()
        {
            InitializeReportService();
        }

        private void InitializeReportService()
        {
            // Any exception thrown here propagates out through GetInstance.
            var locator = ServiceLocator.Current.GetInstance<WebServiceModuleLocator>();
            if (locator == null)
            {
                throw new Exception("No web service module locator found");
            }
            // The module is only created and registered when the locator doesn't already have one,
            // so repeated initialisation reuses the existing module.
            var module = locator.FindModule<EcoConnectReportService>();
            if (module == null)
            {
                module = new EcoConnectReportService();
                locator.RegisterModule(module.GetType(), module, true);
            }
        }
    }
}
