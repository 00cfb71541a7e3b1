/*
 * Holds an immutable decimal amount with its currency and formats the amount with the currency's
 * display format, falling back to a default when no currency or format is available.
 */
using System;
using System.Globalization;
using OBVENO.DataFeedsCore;

namespace ChartPanels
{
	internal readonly struct Money : IFormattable
	{
		public Money(CurrencyInfo currency, decimal value)
		{
			this.currency = currency;
			this.value = value;
		}

		public CurrencyInfo Currency { get { return this.currency; } }

		public decimal Value { get { return this.value; } }

		public override string ToString()
		{
			// A null currency and a currency with no display format both fall through to the
			// default format.
			string displayFormat = this.Currency?.GetDisplayFormat();
			// The result always uses the current UI culture.
			return this.Value.ToString(displayFormat == null ? OBVENO.DataFeedsCore.Extensions.ToDisplayFormat(3) : displayFormat, CultureInfo.CurrentUICulture);
		}

		public string ToString(string format, IFormatProvider formatProvider)
		{
			string currencyFormat = this.Currency?.GetDisplayFormat();
			string displayFormat = currencyFormat ?? OBVENO.DataFeedsCore.Extensions.ToDisplayFormat(3);
			// The caller's format is merged with the display format, and the result is applied
			// with the amount as argument 0 and the currency as argument 1.
			string moneyFormat = format.ToMoneyFormat(displayFormat);
			return string.Format(formatProvider, moneyFormat, this.Value, this.Currency);
		}

		private readonly CurrencyInfo currency;

		private readonly decimal value;
	}
}
