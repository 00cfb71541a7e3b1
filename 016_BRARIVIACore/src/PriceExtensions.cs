using System;

namespace BRARIVIA.Core
{
	public static class PriceExtensions
	{
		/// <summary>
		/// Получает кол-во тиков в цене
		/// </summary>
		/// <param name="price">Цена</param>
		/// <param name="tickSize">Размер тика</param>
		/// <returns>Кол-во тиков</returns>
		public static ulong ToTicksUInt64(this decimal price, decimal tickSize) => (ulong)(price / tickSize);

		/// <summary>
		/// Получает кол-во тиков в цене
		/// </summary>
		/// <param name="price">Цена</param>
		/// <param name="tickSize">Размер тика</param>
		/// <returns>Кол-во тиков</returns>
		public static long ToTicksInt64(this decimal price, decimal tickSize) => (long)(price / tickSize);

		/// <summary>
		/// Получает кол-во тиков в цене
		/// </summary>
		/// <param name="price">Цена</param>
		/// <param name="tickSize">Размер тика</param>
		/// <returns>Кол-во тиков</returns>
		public static int ToTicksInt32(this decimal price, decimal tickSize) => (int)(price / tickSize);

		/// <summary>
		/// Получает кол-во тиков в цене
		/// </summary>
		/// <param name="price">Цена</param>
		/// <param name="tickSize">Размер тика</param>
		/// <returns>Кол-во тиков</returns>
		public static uint ToTicksUInt32(this decimal price, decimal tickSize) => (uint)(price / tickSize);

		/// <summary>
		/// Получает кол-во тиков в цене
		/// </summary>
		/// <param name="price">Цена</param>
		/// <param name="tickSize">Размер тика</param>
		/// <returns>Кол-во тиков</returns>
		public static int ToTicksInt32(this decimal price, double tickSize) => ToTicksInt32(price, (decimal)tickSize);

		/// <summary>
		/// Divides value by step, then floors (byLower) or ceils the result. For 7 with step 5,
		/// that gives 1 or 2, or 5 or 10 with multiplyByScale. For -7, floor gives -2. A step of 0
		/// throws DivideByZeroException.
		/// </summary>
		public static long Scale(this long value, int step, bool byLower, bool multiplyByScale = false)
		{
			// Skips the decimal work when no scaling is needed.
			if (step == 1)
			{
				return value;
			}

			decimal tmp = (decimal)value / (decimal)step;
			decimal result = byLower ? Math.Floor(tmp) : Math.Ceiling(tmp);
			if (multiplyByScale)
			{
				result *= (decimal)step;
			}
			return (long)result;
		}

		public static int Scale(this int value, int step, bool byLower, bool multiplyByScale = false) => (int)Scale((long)value, step, byLower, multiplyByScale);

		/// <summary>
		/// Example: 10.37 with tick 0.05 is 207 ticks. With step 5 and byLower, that becomes 41, or
		/// 205 with multiplyByScale, returned as 2.05 or 10.25.
		/// </summary>
		public static decimal Scale(this decimal value, decimal tickSize, int step, bool byLower, bool multiplyByScale = false)
		{
			long actual = value.ToTicksInt64(tickSize);
			decimal svalue = Scale(actual, step, byLower, multiplyByScale) * tickSize;
			return svalue;
		}
	}
}
