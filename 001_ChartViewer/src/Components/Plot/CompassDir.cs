/*
 * Holds a labelled numeric range, a minimum and a maximum value, set once through the constructor.
 */
namespace ChartViewer.Components.Plot
{
	public class CompassDir
	{
		public string Label { get; set; }

		public double MinVal { get; set; }

		public double MaxVal { get; set; }

		public CompassDir(string label, double min, double max)
		{
			Label = label;
			MinVal = min;
			MaxVal = max;
		}
	}
}
