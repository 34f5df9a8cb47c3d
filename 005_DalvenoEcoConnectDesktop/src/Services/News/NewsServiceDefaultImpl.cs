/*
 * Holds the user's news items and reloads them from the user news service. The constructor starts
 * the first load and Refresh starts another. Each load ends in CompleteRetrieveNewsItems, which
 * sets IsInitialised and raises NewsUpdated whether the load succeeded or not.
 */
using System;
using System.Collections.Generic;
using Dalveno.EcoConnectDesktop.Model.News;

namespace Dalveno.EcoConnectDesktop.Services.News
{
    public class NewsServiceDefaultImpl : INewsService
    {
        private List<EcoConnectNewsItem> _newsItems;

        public bool IsInitialised { get; private set; }

        public event EventHandler NewsUpdated;

        public NewsServiceDefaultImpl()
        {
            IsInitialised = false;
            _newsItems = new List<EcoConnectNewsItem>();
            Initialise();
        }

        /// <summary>
        /// Returns the live list, which later loads clear and refill in place.
        /// </summary>
        public List<EcoConnectNewsItem> NewsItems
        {
            get { return _newsItems; }
        }

        public void Initialise()
        {
            BeginRetrieveNewsItems();
        }

        public void Refresh()
        {
            BeginRetrieveNewsItems();
        }

        private void InvokeNewsUpdated()
        {
            DoInvokeNewsUpdated();
        }

        private void DoInvokeNewsUpdated()
        {
            NewsUpdated?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Being async void, callers return before the items arrive; errors end in a failed
        /// completion carrying the exception message.
        /// </summary>
        private async void BeginRetrieveNewsItems()
        {
            try
            {
                var newsItemPacks = await EcoConnectUserSvc.EcoConnectNewsService.GetUserNewsItemsAsync();
                CompleteRetrieveNewsItems(newsItemPacks, true, null);
            }
            catch (Exception e)
            {
                string errMsg = e.Message;
                CompleteRetrieveNewsItems(null, false, errMsg);
            }
        }

        private void CompleteRetrieveNewsItems(EcoConnectUserSvc.Models.NewsItemPack[] pack, bool success, string errMsg)
        {
            // On failure the previous items are kept.
            if (success)
            {
                _newsItems.Clear();
                foreach (var itemPack in pack)
                {
                    // Public packs become Public items, all others User items.
                    var newsItem = new EcoConnectNewsItem()
                    {
                        Headline = itemPack.Headline,
                        Detail = itemPack.Message,
                        ItemId = itemPack.NewsId,
                        ItemType = itemPack.IsPublic ? NewsItemType.Public : NewsItemType.User
                    };
                    _newsItems.Add(newsItem);
                }
            }

            IsInitialised = true;
            InvokeNewsUpdated();
        }
    }
}
