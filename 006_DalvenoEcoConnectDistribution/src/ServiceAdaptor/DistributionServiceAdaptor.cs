/*
 * One instance over the distribution list calls; its constructor registers the distribution list
 * service module with the web service module locator, as the report service adaptor does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalveno.EcoConnect.Distribution.Models;
using Dalveno.EcoConnect.EcoConnectFoundation.Models;
using Dalveno.EcoConnect2.ECWebServiceLocator;
using Microsoft.Practices.ServiceLocation;

namespace Dalveno.EcoConnect.Distribution.ServiceAdaptor
{
    public class DistributionServiceAdaptor
    {
        private static DistributionServiceAdaptor _instance;

        public static DistributionServiceAdaptor GetInstance()
        {
            return _instance ?? (_instance = new DistributionServiceAdaptor());
        }

        private DistributionServiceAdaptor()
        {
            var locator = ServiceLocator.Current.GetInstance<WebServiceModuleLocator>();
            if (locator == null)
            {
                throw new Exception("No web service module locator found");
            }
            if (locator.FindModule<DistributionListService>() == null)
            {
                var module = new DistributionListService();
                locator.RegisterModule(module.GetType(), module, true);
            }
        }

        public async Task<Dictionary<long, string>> GetDistributionListIdAndName(DistributionListType type)
        {
            var lists = await DistributionListService.GetDistributionLists(type).ConfigureAwait(false);
            return lists.ToDictionary(l => l.DistributionListId, l => l.Name);
        }

        /// <summary>The recipients of a list; none for no list (id 0).</summary>
        public async Task<List<RecipientModel>> GetDistributionListById(long distributionListId)
        {
            if (distributionListId <= 0)
            {
                return new List<RecipientModel>();
            }
            var list = await DistributionListService.GetDistributionList(distributionListId).ConfigureAwait(false);
            return list?.Recipients ?? new List<RecipientModel>();
        }

        /// <summary>Saves the list (a new one when the id is 0) and returns its id.</summary>
        public async Task<long> SaveDistributionList(long distributionListId, string name, DistributionListType type,
            List<RecipientModel> recipients)
        {
            var saved = await DistributionListService.SaveDistributionList(new DistributionList
            {
                DistributionListId = distributionListId,
                Name = name,
                Type = type,
                Recipients = recipients
            }).ConfigureAwait(false);
            return saved.DistributionListId;
        }
    }
}
