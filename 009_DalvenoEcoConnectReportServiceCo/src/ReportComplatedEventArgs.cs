/*
 * Wraps a ReportModel as EventArgs so handlers receive it; the public setter lets handlers swap
 * it.
 */
using System;

namespace Dalveno.EcoConnect.ReportServiceCommon
{
    public class ReportComplatedEventArgs : EventArgs
    {
        public ReportComplatedEventArgs(ReportModel model)
        {
            this.ReportModel = model;
        }

        public ReportModel ReportModel { get; set; }
    }
}
