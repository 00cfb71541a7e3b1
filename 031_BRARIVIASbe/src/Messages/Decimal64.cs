namespace BRARIVIA.Sbe.Messages
{
	/// <summary>
	/// A decimal as the messages carry it: Mantissa scaled down by ten to the power Exponent (SbeHelper's
	/// GetValue and SetValue convert it).
	/// </summary>
	public sealed class Decimal64
	{
		public long Mantissa { get; set; }

		public sbyte Exponent { get; set; }
	}
}
