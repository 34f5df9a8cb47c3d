/*
 * Declares how a plot's render elements are grouped as one, several or merged series. A collection
 * can find the element nearest a screen x position, list its elements and series, and prepare or
 * resample x data from reference parameters.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ChartViewer.Components.DependentAxis;
using ChartViewer.Components.CommonTimeAxis;

namespace ChartViewer.Components.Plot
{
    public enum RenderElementCollectionType
    {
        Single,
        Multiple,
        MergedMultiple
    }

    public interface IRenderElementCollection
    {
        /// <summary>
        /// The tolerance gives how far from xPos a match may lie, and includeThinned decides
        /// whether points dropped by thinning can still be returned.
        /// </summary>
        IXPosElement PointForXPos(double xPos, double tolerance, bool includeThinned);
        List<IXPosElement> AllXPosElements();
        List<PlotRenderElementSeries> AllSeries();

        bool IsMultiSeries { get; }
        void PrepareXValData();
        /// <summary>
        /// needThinning defaults to true, so a caller that omits it asks for thinning during
        /// resampling.
        /// </summary>
        void ResampleData(RenderReferenceParams refParams, bool needThinning = true);
    }
}
