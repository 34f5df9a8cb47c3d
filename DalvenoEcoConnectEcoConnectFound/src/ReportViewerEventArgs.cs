/*
 * Tells listeners that a product viewer has finished loading, carrying the rendered panel and the
 * product it shows.
 */
using System;
using System.Windows;

namespace Dalveno.EcoConnect.EcoConnectFoundation
{
    public class ReportViewerEventArgs : EventArgs
    {
        public ReportViewerEventArgs(FrameworkElement viewer, long? productId = null, object tag = null)
        {
            Viewer = viewer;
            ProductId = productId;
            Tag = tag;
        }

        public FrameworkElement Viewer { get; }

        public long? ProductId { get; }

        public object Tag { get; }
    }
}
