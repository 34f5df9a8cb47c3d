/*
 * Defines the converter chain: each node links to the step that runs before it, Convert recurses
 * to the deepest node and applies each step on the way back, and Inverse rebuilds the chain
 * reversed.
 */
using System.Text;
using System.Collections.Generic;

namespace CommonElements.UnitOfMeasure.Conversion
{
	internal delegate UnitConverter UnitConverterFactory();

	public abstract class UnitConverter
	{
		public static IdentityConverter Identity { get; set; } = new IdentityConverter();

		internal UnitConverter ConcatenatedConverter;

		public abstract double Convert(double value);

		internal abstract UnitConverter InverseNode();

		/// <summary>
		/// Attaches to the deepest node, so the given converter becomes the first step executed;
		/// the receiver is changed in place and returned.
		/// </summary>
		public UnitConverter Concatenate(UnitConverter converter)
		{
			if (this.ConcatenatedConverter != null)
				this.ConcatenatedConverter.Concatenate(converter);
			else
				this.ConcatenatedConverter = converter;

			return this;
		}

		public virtual string Describe()
		{
			var ret = new StringBuilder();
			ret.Append("Push(Factor)");
			if (this.ConcatenatedConverter != null) ret.Append(this.ConcatenatedConverter.Describe());

			ret.Append(" > END");
			return ret.ToString();
		}

		public UnitConverter Inverse()
		{
			var inverter = new ConverterChainInverter();
			return inverter.Invert(this);
		}
	}

	internal class ConverterChainInverter
	{
		/// <summary>
		/// Each inverted node is linked beneath the next, so the last inverse becomes the head:
		/// Add(3) over Mult(2) yields Mult(0.5) over Add(-3), mapping 13 back to 5.
		/// </summary>
		internal UnitConverter Invert(UnitConverter converter)
		{
			var list = new List<UnitConverter>();

			for (var node = converter; node != null; node = node.ConcatenatedConverter)
			{
				var v = node.InverseNode();
				list.Add(v);
			}

			for (int i = 0; i < list.Count - 1; i++)
				list[i + 1].Concatenate(list[i]);

			return list[list.Count - 1];
		}
	}
}
