/*
 * A converter step that adds a fixed offset to the result of any steps chained beneath it; its
 * inverse is a fresh step adding the negated offset.
 */
using System.Text;

namespace CommonElements.UnitOfMeasure.Conversion
{
	public class AddConverter : UnitConverter
	{
		public double Offset { get; set; }

		public AddConverter(double offset)
		{
			this.Offset = offset;
		}

		public override double Convert(double value)
		{
			// Chained steps run first, so with Add(3) over Mult(2), an input of 5 becomes 10 and
			// then 13.
			if (this.ConcatenatedConverter != null)
				return this.ConcatenatedConverter.Convert(value) + Offset;

			return value + this.Offset;
		}

		internal override UnitConverter InverseNode()
		{
			return new AddConverter(this.Offset * -1);
		}

		public override string Describe()
		{
			var ret = new StringBuilder();
			if (this.ConcatenatedConverter != null) ret.Append(this.ConcatenatedConverter.Describe());

			ret.Append(" > Add(" + Offset.ToString() + ")");
			return ret.ToString();
		}
	}
}
