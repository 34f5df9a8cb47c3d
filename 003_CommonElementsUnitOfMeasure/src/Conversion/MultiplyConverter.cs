/*
 * A converter step that scales the result of any chained steps by a factor; inversion builds an
 * unchained step with the reciprocal factor.
 */
using System.Text;

namespace CommonElements.UnitOfMeasure.Conversion
{
	public class MultiplyConverter : UnitConverter
	{
		public double Factor { get; set; }

		public double InverseFactor
		{
			// A zero factor returns zero rather than infinity, so inverting multiply-by-zero gives
			// multiply-by-zero again; a factor of 4 gives 0.25.
			get { if (this.Factor == 0) return 0; return 1 / this.Factor; }
		}

		public MultiplyConverter(double factor)
		{
			this.Factor = factor;
		}

		public override double Convert(double value)
		{
			if (this.ConcatenatedConverter != null)
				return this.ConcatenatedConverter.Convert(value) * this.Factor;

			return value * this.Factor;
		}

		internal override UnitConverter InverseNode()
		{
			return new MultiplyConverter(this.InverseFactor);
		}

		public override string Describe()
		{
			var ret = new StringBuilder();
			if (this.ConcatenatedConverter != null) ret.Append(this.ConcatenatedConverter.Describe());

			ret.Append(" > Mult(" + Factor.ToString() + ")");
			return ret.ToString();
		}
	}
}
