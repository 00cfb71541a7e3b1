/*
 * Holds a price-scale string and a currency string as a mutable value type with field-by-field
 * equality, a matching hash, a readable ToString and tuple deconstruction. GetCode and SetCode are
 * the accessors for the price scale.
 */
#nullable disable
using System.Collections.Generic;
using System.Text;

internal struct CurrencyPair : System.IEquatable<CurrencyPair>
{
    private string priceScale;
    private string currency;

    public CurrencyPair(
      string priceScale,
      string currency)
    {
      this.priceScale = priceScale;
      this.currency = currency;
    }

    public readonly string GetCode() => this.priceScale;

    public void SetCode(string value) => this.priceScale = value;

    public string Currency
    {
      readonly get => this.currency;
      set => this.currency = value;
    }

    public readonly override string ToString()
    {
      // Output looks like "PriceScaleAndCurrencyPair { PriceScale = X, Currency = Y }".
      // AppendMembers always returns true, so the space before the closing brace is always
      // written.
      StringBuilder stringBuilder = new StringBuilder("PriceScaleAndCurrencyPair");
      stringBuilder.Append(" { ");
      if (this.AppendMembers(stringBuilder))
        stringBuilder.Append(' ');
      stringBuilder.Append('}');
      return stringBuilder.ToString();
    }

    private readonly bool AppendMembers(StringBuilder builder)
    {
      StringBuilder stringBuilder = builder.Append("PriceScale = ");
      stringBuilder.Append(this.GetCode());
      builder.Append(", ");
      builder.Append("Currency = ");
      builder.Append(this.Currency);
      return true;
    }

    public static bool operator !=(CurrencyPair left, CurrencyPair right) => !(left == right);

    public static bool operator ==(CurrencyPair left, CurrencyPair right) => left.Equals(right);

    public readonly override int GetHashCode()
    {
      // Combines both field hashes, with a null string counting as 0, through a multiply that may
      // wrap in the default unchecked context. Pairs that are equal under Equals therefore hash
      // alike.
      return EqualityComparer<string>.Default.GetHashCode(this.priceScale) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.currency);
    }

    public readonly override bool Equals(object obj)
    {
      return obj is CurrencyPair && this.Equals((CurrencyPair) obj);
    }

    public readonly bool Equals(CurrencyPair other)
    {
      // Both strings are compared ordinally and case-sensitively, and two null fields compare
      // equal.
      return EqualityComparer<string>.Default.Equals(this.priceScale, other.priceScale) && EqualityComparer<string>.Default.Equals(this.currency, other.currency);
    }

    public readonly void Deconstruct(out string priceScale, out string currency)
    {
      priceScale = this.GetCode();
      currency = this.Currency;
    }
}
