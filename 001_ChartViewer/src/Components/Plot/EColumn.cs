namespace ChartViewer.Components.Plot
{
    /// <summary>
    /// The columns of a BandLayout, in the order BandLayout.xaml declares them.
    /// </summary>
    public enum EColumn
    {
        LeftOuter = 0,
        LeftInner = 1,
        Plot = 2,
        RightInner = 3,
        RightOuter = 4
    }
}
