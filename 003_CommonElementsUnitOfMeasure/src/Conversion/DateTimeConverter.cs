/*
 * Picks a DateTime conversion for a pair of date-time units: UTC to local and local to UTC get
 * real conversions, and every other pair gets one returning its input.
 */
using System;
using CommonElements.UnitOfMeasure.Quantity;
using CommonElements.UnitOfMeasure.Unit;

namespace CommonElements.UnitOfMeasure.Conversion
{
	public abstract class DateTimeConverter
	{
		public abstract DateTime Convert(DateTime source);
		
		public static DateTimeConverter GetConverter(IUnit fromUnit, IUnit toUnit)
		{
			DateTimeConverter ret = new IdentityDateTimeConverter();

			// Either unit outside the date-time quantity throws before any pair is matched.
			if (fromUnit.Quantity != Quantities.DateTime || toUnit.Quantity != Quantities.DateTime)
				throw new Exception("Incompatible types for DateTime conversion.");

			if (fromUnit.Equals(NonSI.UTCDateTime) && toUnit.Equals(NonSI.LocalDateTime))
				ret = new UtcToLocalDateTimeConverter();

			if (fromUnit.Equals(NonSI.LocalDateTime) && toUnit.Equals(NonSI.UTCDateTime))
				ret = new LocalToUtcDateTimeConverter();

			return ret;
		}
	}

	public class IdentityDateTimeConverter : DateTimeConverter
	{
		public override DateTime Convert(DateTime source)
		{
			return source;
		}
	}

	public class UtcToLocalDateTimeConverter : DateTimeConverter
	{
		public override DateTime Convert(DateTime source)
		{
			// ToLocalTime treats a value of unspecified kind as UTC and returns one already marked
			// local unchanged.
			return source.ToLocalTime();
		}
	}

	public class LocalToUtcDateTimeConverter : DateTimeConverter
	{
		public override DateTime Convert(DateTime source)
		{
			// ToUniversalTime treats a value of unspecified kind as local.
			return source.ToUniversalTime();
		}
	}
}
