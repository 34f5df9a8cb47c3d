/*
 * Merges several element series into x-position groups, one group per distinct display time, so
 * one hit test can report every series at that instant. Callers add series and call ResampleData
 * to give each element screen coordinates and a visibility flag. They then call PrepareXValData to
 * rebuild the groups, which PointForXPos and AllXPosElements only read and never build. The groups
 * hold the same element objects as the series, so later resampling shows through without
 * regrouping.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ChartViewer.Components.Plot
{
    public class MultiSeriesElementCollection : IRenderElementCollection
    {
        private readonly List<PlotRenderElementSeries> _allSeries = new List<PlotRenderElementSeries>();

        private List<IXPosElement> _xposElements = new List<IXPosElement>();

        public void Reset()
        {
            _allSeries.Clear();
        }

        public void AddSeries(PlotRenderElementSeries series)
        {
            _allSeries.Add(series);
        }

        public List<PlotRenderElementSeries> AllSeries()
        {
            return _allSeries;
        }

        public bool IsMultiSeries => true;

        public void PrepareXValData()
        {
            _xposElements.Clear();
            foreach (var series in _allSeries)
                PrepareSeriesXValData(series);
        }

        private void PrepareSeriesXValData(PlotRenderElementSeries pres)
        {
            foreach (var pre in pres.Elements)
            {
                // An element joins the group whose first element has the same DisplayTime, so
                // points from different series at one instant share a group; each lookup scans the
                // whole list.
                var element = _xposElements.FirstOrDefault(p => p.RenderTime == pre.DisplayTime) as MultiSeriesXPosElement;
                if (element == null)
                {
                    element = new MultiSeriesXPosElement();
                    element.AddPlotRenderElement(pre);
                    _xposElements.Add(element);
                }
                else
                {
                    element.AddPlotRenderElement(pre);
                }
            }

            // Re-sorting after each merged series keeps groups ascending by their first element's
            // time.
            var sortedResult = from e in _xposElements orderby e.AllElements[0].DisplayTime select e;
            _xposElements = sortedResult.ToList();
        }

        public void ResampleData(RenderReferenceParams refParams, bool needThinning = true)
        {
            foreach(var series in _allSeries)
                refParams.ResampleTupleList(series, needThinning);
        }

        public IXPosElement PointForXPos(double xPos, double tolerance, bool includeThinned = false)
        {
            try
            {
                // Picks the group whose RenderXPos is closest to xPos, skipping hidden groups
                // unless includeThinned; on ties the earlier group wins. Aggregate throws on an
                // empty sequence, and the catch turns that into null.
                var element = !includeThinned
                    ? _xposElements.Where(p => p.ValidForDisplay).Aggregate((x, y) => Math.Abs(x.RenderXPos - xPos) < Math.Abs(y.RenderXPos - xPos) ? x : y)
                    : _xposElements.Aggregate((x, y) => Math.Abs(x.RenderXPos - xPos) < Math.Abs(y.RenderXPos - xPos) ? x : y);
                if (element == null)
                    return null;

                // The window is centred on xPos: tolerance 10 at xPos 100 accepts 95 to 105
                // inclusive.
                var begin = xPos - tolerance / 2;
                var end = xPos + tolerance / 2;
                if (element.RenderXPos >= begin && element.RenderXPos <= end)
                    return element;
            }
            catch(Exception)
            {
                return null;
            }

            return null;
        }

        public List<IXPosElement> AllXPosElements()
        {
            return _xposElements;
        }
    }
}
