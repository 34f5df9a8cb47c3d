using System;

namespace Dalveno.EcoConnect3.ECModChartBuilder.ViewModel
{
    /// <summary>
    /// Result of picking a system chart to copy: the product chosen, if any.
    /// </summary>
    public class RequestPublicChartViewModel
    {
        public long SelectedProductId { get; set; }

        public bool HasSelection { get; set; }

        public event EventHandler Completed;

        public void EndSelection()
        {
            Completed?.Invoke(this, EventArgs.Empty);
        }
    }
}
