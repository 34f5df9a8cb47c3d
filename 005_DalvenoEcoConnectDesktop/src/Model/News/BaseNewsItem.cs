/*
 * Items of the welcome screen's news feed: server news (public or for the user), the user's alert
 * events, and the placeholders shown while each group loads or when there are no alerts. The feed's
 * template selector (NewsListTemplateSelector) picks a template by the item's type.
 */
using Dalveno.EcoConnect3.EcoConnectAlertSvc.Models;

namespace Dalveno.EcoConnectDesktop.Model.News
{
    public class BaseNewsItem
    {
        public string Headline { get; set; }

        public string Detail { get; set; }

        public long ItemId { get; set; }
    }

    public enum NewsItemType
    {
        Public,
        User
    }

    public class EcoConnectNewsItem : BaseNewsItem
    {
        public NewsItemType ItemType { get; set; }
    }

    public class AlertNewsItem : BaseNewsItem
    {
        public bool IsOwner { get; set; }

        public AlertEvent Alert { get; set; }
    }

    public class NewsLoadingPlaceholder : BaseNewsItem
    {
    }

    public class AlertsLoadingPlaceholder : BaseNewsItem
    {
    }

    public class NoAlertsPlaceholder : BaseNewsItem
    {
    }
}
