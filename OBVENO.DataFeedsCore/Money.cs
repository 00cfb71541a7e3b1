using System;
using System.Globalization;

namespace OBVENO.DataFeedsCore
{
    /// <summary>
    /// An amount with its currency, shown with the currency's number of decimals where known.
    /// </summary>
    public readonly struct Money : IFormattable
    {
        public Money(string currency, decimal value, int? precision = null)
        {
            Currency = currency;
            Value = value;
            Precision = precision;
        }

        public string Currency { get; }

        public decimal Value { get; }

        /// <summary>Decimals to show; all where null.</summary>
        public int? Precision { get; }

        public override string ToString() => ToString(null, CultureInfo.CurrentCulture);

        public string ToString(string format, IFormatProvider formatProvider)
        {
            var value = Value.ToString(format ?? (Precision.HasValue ? Precision.Value.ToDisplayFormat() : "0.############################"), formatProvider);
            return string.IsNullOrEmpty(Currency) ? value : $"{value} {Currency}";
        }
    }
}
