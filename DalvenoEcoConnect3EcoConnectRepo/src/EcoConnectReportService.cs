/*
 * Client of the report endpoints: report templates (all rows, the rows of one id, the published
 * row read as an admin, id and name pairs, save as draft or published, delete) and report
 * schedules (list, save, delete). Errors reach the callers.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Dalveno.EcoConnect2.ECWebServiceLocator;
using Dalveno.EcoConnect3.EcoConnectReportSvc.Models;

namespace Dalveno.EcoConnect3.EcoConnectReportSvc
{
    public class EcoConnectReportService : MintakaServerClient
    {
        private static string _uri;

        public override void SetServerUri(string uri, string restfulBaseUrl)
        {
            base.SetServerUri(uri, restfulBaseUrl);
            _uri = uri + "/" + restfulBaseUrl + "/reports";
        }

        public static Task<List<ReportTemplate>> GetTemplateById(long templateId)
        {
            return SendAsync<List<ReportTemplate>>(HttpMethod.Get, $"{_uri}/templates/{templateId}");
        }

        public static Task<ReportTemplate> GetPublishedTemplateByIdAsAdmin(long templateId)
        {
            return SendAsync<ReportTemplate>(HttpMethod.Get, $"{_uri}/admin/templates/{templateId}/published");
        }

        public static Task<List<ReportTemplate>> GetAllTemplates()
        {
            return SendAsync<List<ReportTemplate>>(HttpMethod.Get, _uri + "/templates");
        }

        public static Task<Dictionary<long, string>> GetTemplateIdAndNames()
        {
            return SendAsync<Dictionary<long, string>>(HttpMethod.Get, _uri + "/templates/names");
        }

        /// <summary>
        /// Saves the draft, or the published version when publishDateTime is set; a null or 0
        /// templateId creates a template. Returns the template id.
        /// </summary>
        public static Task<long?> SaveReportTemplate(string name, string template, string description,
            long? templateId, DateTime? publishDateTime, long? shareListId)
        {
            var body = new
            {
                name,
                template,
                description,
                templateId,
                publishDate = publishDateTime?.ToUniversalTime().ToString("o"),
                shareListId
            };
            return SendAsync<long?>(HttpMethod.Post, _uri + "/templates", body);
        }

        public static Task DeleteTemplate(long templateId)
        {
            return SendAsync<object>(HttpMethod.Delete, $"{_uri}/templates/{templateId}");
        }

        public static Task<List<Scheduling>> GetAllSchedulings()
        {
            return SendAsync<List<Scheduling>>(HttpMethod.Get, _uri + "/schedulings");
        }

        public static Task SaveScheduling(Scheduling scheduling)
        {
            return SendAsync<object>(HttpMethod.Post, _uri + "/schedulings", scheduling);
        }

        public static Task DeleteScheduling(long schedulingId)
        {
            return SendAsync<object>(HttpMethod.Delete, $"{_uri}/schedulings/{schedulingId}");
        }

        private static Task<T> SendAsync<T>(HttpMethod method, string requestUri, object body = null)
        {
            return SendJsonAsync<EcoConnectReportService, T>(method, requestUri, body);
        }
    }
}
