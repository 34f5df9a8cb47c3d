/*
 * Wraps one element series so it can be queried by x position like the multi-series collection,
 * with one wrapper per element. PointForXPos or AllXPosElements builds the wrapper list on first
 * use, and it is rebuilt only when empty or when PrepareXValData is called. Wrappers read their
 * element live, so ResampleData changes show without a rebuild, but assigning a new Series needs
 * an explicit PrepareXValData.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ChartViewer.Components.Plot
{
    public class SingleSeriesRenderElementCollection : IRenderElementCollection
    {
        private readonly List<IXPosElement> _xPosElements = new List<IXPosElement>();

        public PlotRenderElementSeries Series { get; set; }

        public IXPosElement PointForXPos(double xPos, double tolerance, bool includeThinned)
        {
            try
            {
                if (_xPosElements.Count == 0)
                    PrepareXValData();

                // The nearest RenderXPos wins, with hidden elements skipped unless includeThinned;
                // an empty candidate set makes Aggregate throw, and the catch returns null.
                var element = !includeThinned
                    ? _xPosElements.Where(p => p.ValidForDisplay).Aggregate((x, y) => Math.Abs(x.RenderXPos - xPos) < Math.Abs(y.RenderXPos - xPos) ? x : y)
                    : _xPosElements.Aggregate((x, y) => Math.Abs(x.RenderXPos - xPos) < Math.Abs(y.RenderXPos - xPos) ? x : y);
                if (element == null)
                    return null;

                // Accepts the nearest point only within half the tolerance on either side of xPos.
                var begin = xPos - tolerance / 2;
                var end = xPos + tolerance / 2;
                if (element.RenderXPos >= begin && element.RenderXPos <= end)
                    return element;
            }
            catch (Exception)
            {
                return null;
            }

            return null;
        }

        public List<IXPosElement> AllXPosElements()
        {
            if (_xPosElements.Count == 0)
                PrepareXValData();
            return _xPosElements;
        }

        public List<PlotRenderElementSeries> AllSeries()
        {
            return new List<PlotRenderElementSeries>{Series};
        }

        public bool IsMultiSeries => false;

        public void PrepareXValData()
        {
            _xPosElements.Clear();
            foreach (var element in Series.Elements)
            {
                var xPosElement = new SingleSeriesXPosElement(element);
                _xPosElements.Add(xPosElement);
            }
        }

        public void ResampleData(RenderReferenceParams refParams, bool needThinning = true)
        {
            refParams.ResampleTupleList(Series, needThinning);
        }
    }
}
