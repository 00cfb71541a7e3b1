namespace Utils.Common
{
	public static class NumberExtensions
	{
		/// <summary>
		/// The whole part of the number as an unsigned integer (an overflow for a negative or too large number).
		/// </summary>
		public static uint ToUint(this decimal value) => decimal.ToUInt32(value);
	}
}
