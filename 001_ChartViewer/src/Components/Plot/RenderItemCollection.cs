/*
 * Converts time-stamped tuple series into screen positions for plotting and groups them two ways:
 * per series in RenderTupleList, and per x position in RenderTupleXPosCollection elements that
 * series share. AddSeries and AddAccumulatingSeries filter each tuple by the time scale's range,
 * map its time to a rounded x offset and its converted value to a y offset, then attach the result
 * to both groupings. The x lookup dictionary lets later series join elements created by earlier
 * ones. Reset clears all three stores together so they stay in step. ForXPoint and the minimum and
 * maximum properties read the finished result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ChartViewer.Components.CommonTimeAxis;
using ChartViewer.Components.DependentAxis;
using CommonElements.UnitOfMeasure.Conversion;

namespace ChartViewer.Components.Plot
{
	public class RenderTupleList
	{
		private List<ConvertedRenderTuple> _tuples = new List<ConvertedRenderTuple>();

		public List<ConvertedRenderTuple> Tuples => _tuples;

		public void clear() { _tuples.Clear(); }

		/// <summary>
		/// Returns the first tuple whose x lies within 0.001 of xPos, or null if none does; stored
		/// positions are rounded to four decimals, so this tolerance absorbs floating error on an
		/// equal position.
		/// </summary>
		public ConvertedRenderTuple TupleForxPos(double xPos)
		{
			return _tuples.FirstOrDefault(p => Math.Abs(p.RenderXPos - xPos) < 0.001);
		}
	}
	
	public class RenderItemCollection
	{
		/// <summary>
		/// Becomes true once a series contributes at least one tuple; until then the x lookup is
		/// not consulted, so each tuple of the first series gets its own element.
		/// </summary>
		protected bool SeriesAdded = false;
		protected List<RenderTupleXPosCollection> _elements = new List<RenderTupleXPosCollection>();
		/// <summary>
		/// Maps a rounded x position to its element so tuples of later series at the same x are
		/// added to it.
		/// </summary>
		protected Dictionary<double, RenderTupleXPosCollection> _elementXLookup = new Dictionary<double, RenderTupleXPosCollection>();
		protected List<RenderTupleList> _seriesList = new List<RenderTupleList>();
		public List<RenderTupleList> AllSeries => _seriesList;

		public void Reset()
		{
			_elementXLookup.Clear();
			_elements.Clear();
			_seriesList.Clear();
			SeriesAdded = false;
		}

		/// <summary>
		/// Takes each series' largest display value, then the largest of those; it needs at least
		/// one series, and each stored series has at least one tuple because empty lists are never
		/// added.
		/// </summary>
		public double MaximumValue => _seriesList.Select(sublist => sublist.Tuples.Max(p => p.DisplayValue)).ToList().Max();

		public double MinimumValue => _seriesList.Select(sublist => sublist.Tuples.Min(p => p.DisplayValue)).ToList().Min();

		public List<RenderTupleXPosCollection> Elements => _elements;

		public RenderTupleXPosCollection ForXPoint(double xPos, double tolerance)
		{
			try
			{
				// Picks the element nearest xPos, and on a tie keeps the later one; on an empty
				// list Aggregate throws and the catch returns null.
				var closestCollection = _elements.Aggregate((x, y) => (Math.Abs(x.RenderXPos - xPos) < Math.Abs(y.RenderXPos - xPos) ? x : y));

				if (closestCollection == null)
					return null;

				// The tolerance is the full window width centred on xPos: xPos 100 with tolerance
				// 6 accepts 97 to 103, so a nearest element at 102.5 is returned and one at 104
				// gives null.
				var start = xPos - tolerance / 2.0;
				var end = xPos + tolerance / 2.0;

				if (closestCollection.RenderXPos >= start && closestCollection.RenderXPos <= end)
					return closestCollection;
			}
			catch (Exception e)
			{
				return null;
			}

			return null;
		}

		/// <summary>
		/// Builds one RenderTupleList from the tuples that pass the scale range and the optional
		/// start and end limits; a series yielding no tuples is not recorded, and an exception
		/// drops the series list while elements already added stay.
		/// </summary>
		public void AddSeries(
			IDependentScaleConverter dependentScale, 
			ICommonTimeScaleConverter commonScale, 
			TupleSeries series, 
			UnitConverter converter, 
			DateTime? startLimit, 
			DateTime? endLimit,
			double elementPerimiter = double.NaN, 
			double yOverride = double.NaN,
			double xOffset = 0.0)
		{
			try
			{
				var lastPosition = double.NaN;
				int elementCount = 0;

				RenderTupleList myList = new RenderTupleList();

				foreach (var currentTuple in series.Tuples)
				{
					if (!IsInRange(currentTuple, commonScale))
					{
						continue;
					}

					if (startLimit != null && currentTuple.ValidityTime < (DateTime) startLimit)
					{
						continue;
					}

					if (endLimit != null && currentTuple.ValidityTime > (DateTime) endLimit)
					{
						continue;
					}

					// Rounding to four decimals before adding xOffset keeps positions that differ
					// only beyond the fourth decimal on the same dictionary key.
					var tupleXPos = (Math.Round(commonScale.ValueToScreenOffset(currentTuple.ValidityTime),4) + xOffset);

					// A tuple closer than elementPerimiter to the last kept one is dropped and
					// lastPosition stays put: with a perimeter of 3, x values 10, 11.5 and 13.2
					// keep 10 and 13.2. NaN in either value disables this.
					if (!double.IsNaN(lastPosition) && !double.IsNaN(elementPerimiter))
					{
						if (tupleXPos - lastPosition < elementPerimiter)
						{
							continue;
						}
					}

					lastPosition = tupleXPos;
					elementCount++;

					var displayValue = converter != null ? converter.Convert(currentTuple.Value) : currentTuple.Value;
					var dependentScaleYOffset = 0.0;

					// yOverride pins every tuple of this series to one screen height instead of
					// its scaled value.
					if (!double.IsNaN(yOverride))
					{
						dependentScaleYOffset = yOverride;
					}
					else
					{
						dependentScaleYOffset = dependentScale.ValueToScreenOffset(displayValue);
					}

					RenderTupleXPosCollection element = null;

					//collection is meaningless if there's only a single series - ditch it
					if (SeriesAdded && _elementXLookup.ContainsKey(tupleXPos))
					{
						element = _elementXLookup[tupleXPos];
					}

					// A new element is made for every tuple of the first series, and for tuples of
					// later series at an x not seen before.
					if (element == null)
					{
						element = new RenderTupleXPosCollection();
						element.RenderXPos = tupleXPos;
						element.RenderTime = currentTuple.ValidityTime;

						_elements.Add(element);

						// If the first series yields two tuples at the same x, the second gets its
						// own element in _elements while the lookup keeps the first.
						if (_elementXLookup.ContainsKey(tupleXPos))
						{
							var s = tupleXPos.ToString();
						}
						else
						{
							_elementXLookup.Add(tupleXPos, element);
						}
					}

					// The same ConvertedRenderTuple instance goes into both the element and the
					// series list.
					var convertedTuple = new ConvertedRenderTuple();
					convertedTuple.Tuple = currentTuple;
					convertedTuple.DisplayValue = displayValue;
					convertedTuple.YPos = dependentScaleYOffset;
					convertedTuple.RenderXPos = tupleXPos;

					element.Tuples.Add(convertedTuple);
					myList.Tuples.Add(convertedTuple);
				}

				// elementCount equals the number of tuples added to myList, so a recorded list is
				// never empty.
				if (elementCount > 0)
				{
					SeriesAdded = true;
					_seriesList.Add(myList);
				}
			}
			catch (Exception e)
			{
				var message = e.Message;
			}
		}

		/// <summary>
		/// Works like AddSeries but plots a running total of converted values, with no start or end
		/// limits, y override or x offset.
		/// </summary>
		public void AddAccumulatingSeries(
			IDependentScaleConverter dependentScale, 
			ICommonTimeScaleConverter commonScale, 
			TupleSeries series,
			UnitConverter converter, 
			double elementPerimeter)
		{
			try
			{
				var lastPosition = double.NaN;
				int elementCount = 0;

				RenderTupleList myList = new RenderTupleList();

				var currentAccumulator = 0.0;

				foreach (var currentTuple in series.Tuples)
				{
					if (!IsInRange(currentTuple, commonScale))
						continue;

					var tupleXPos = Math.Round(commonScale.ValueToScreenOffset(currentTuple.ValidityTime), 4);

					// Tuples inside the perimeter still add to the total but emit no point, so the
					// next emitted point carries their sum: values 2, 3 and 4 at x 10, 11 and 14
					// with a perimeter of 3 emit 2 at 10 and 9 at 14.
					var sameXPosition = (!double.IsNaN(lastPosition) && !double.IsNaN(elementPerimeter) && (tupleXPos - lastPosition) < elementPerimeter);

					var displayValue = converter != null ? converter.Convert(currentTuple.Value) : currentTuple.Value;

					currentAccumulator += displayValue;

					if (!sameXPosition)
					{
						lastPosition = tupleXPos;
						elementCount++;

						var accumYPos = dependentScale.ValueToScreenOffset(currentAccumulator);

						RenderTupleXPosCollection element = null;

						//collection is meaningless if there's only a single series - ditch it
						if (SeriesAdded && _elementXLookup.ContainsKey(tupleXPos))
						{
							element = _elementXLookup[tupleXPos];
						}

						if (element == null)
						{
							element = new RenderTupleXPosCollection();
							element.RenderXPos = tupleXPos;
							element.RenderTime = currentTuple.ValidityTime;

							_elements.Add(element);
							_elementXLookup.Add(tupleXPos, element);
						}

						var convertedTuple = new ConvertedRenderTuple();
						convertedTuple.Tuple = currentTuple;
						// DisplayValue holds the running total, so MaximumValue and MinimumValue
						// see totals for this series.
						convertedTuple.DisplayValue = currentAccumulator;
						convertedTuple.YPos = accumYPos;
						convertedTuple.RenderXPos = tupleXPos;

						element.Tuples.Add(convertedTuple);
						myList.Tuples.Add(convertedTuple);
					}
				}

				if (elementCount > 0)
				{
					SeriesAdded = true;
					_seriesList.Add(myList);
				}
			}
			catch (Exception e)
			{
				var message = e.Message;
			}
		}

		/// <summary>
		/// In climatology mode every tuple is accepted; otherwise the validity time must lie
		/// between the scale's minimum and maximum, both ends inclusive, and a null tuple is
		/// rejected.
		/// </summary>
		protected bool IsInRange(Tuple tuple, ICommonTimeScaleConverter commonScale)
		{
			if (commonScale.ClimatologyMode)
			{
				return true;
			}

			if (tuple != null && (tuple.ValidityTime >= commonScale.ScaleConverterMinimum &&
			    tuple.ValidityTime <= commonScale.ScaleConverterMaximum))
			{
				return true;
			}

			return false;
		}
	}
}
