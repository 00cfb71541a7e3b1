namespace Utils.Common
{
	public static class NumberExtensions
	{
		/// <summary>
		/// The whole part of the number as an unsigned integer (an overflow for a negative or too large number).
		/// </summary>
		public static uint ToUint(this decimal value) => decimal.ToUInt32(value);

		public static decimal Abs(this decimal value) => System.Math.Abs(value);

		public static int Abs(this int value) => System.Math.Abs(value);

		/// <summary>
		/// The same number without trailing zeros (1.2500 gives 1.25).
		/// </summary>
		public static decimal Normalize(this decimal value) => value / 1.000000000000000000000000000000000m;

		/// <summary>
		/// The number raised to a whole power (a missing or negative power counts as zero).
		/// </summary>
		public static decimal Pow(this decimal value, int? power)
		{
			var result = 1m;
			for (var i = 0; i < power.GetValueOrDefault(); i++)
				result *= value;
			return result;
		}
		/// The number of digits after the decimal point as the number is written (0.0010 gives 4, 0.001 gives 3).
		/// </summary>
		public static int GetDigits(this decimal value) => (decimal.GetBits(value)[3] >> 16) & 0xFF;
	}

	public static class MathExtensions
	{
		/// <summary>
		/// The number of digits after the decimal point as the number is written (0.0010 gives 4).
		/// </summary>
		public static int GetDigits(decimal value) => value.GetDigits();

		/// <summary>
		/// The number moved from one range onto another along a power curve (power 1: straight;
		/// 2: 50 of 0..100 gives 5 of 0..20). Values outside the first range are kept to its ends.
		/// </summary>
		public static float ConvertRange(this int value, int originalStart, int originalEnd, int newStart, int newEnd, float power = 1F)
		{
			var scale = (float)(System.Math.Clamp(value, System.Math.Min(originalStart, originalEnd), System.Math.Max(originalStart, originalEnd)) - originalStart) / (originalEnd - originalStart);
			return newStart + (newEnd - newStart) * (float)System.Math.Pow(scale, power);
		}
	}
}
