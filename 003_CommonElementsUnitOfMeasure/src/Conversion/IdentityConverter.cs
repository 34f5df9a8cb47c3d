/*
 * A converter step that returns values unchanged, passing them through any chained steps; its
 * inverse is a fresh identity step.
 */
using System.Text;

namespace CommonElements.UnitOfMeasure.Conversion
{
	public class IdentityConverter : UnitConverter
	{
		public override double Convert(double value)
		{
			if(this.ConcatenatedConverter == null)
				return value;

			return this.ConcatenatedConverter.Convert(value);
		}

		internal override UnitConverter InverseNode()
		{
			return new IdentityConverter();
		}

		public override string Describe()
		{
			var ret = new StringBuilder();
			// The chain is described first, so the text reads in execution order.
			if (this.ConcatenatedConverter != null) ret.Append(this.ConcatenatedConverter.Describe());

			ret.Append(" > IDENTITY");
			return ret.ToString();
		}
	}
}
