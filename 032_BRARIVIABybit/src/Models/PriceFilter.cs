/*
 * Carries price bounds and tick size read from JSON through the key on each attribute. Values are
 * stored as received, with no check that the minimum price is below the maximum or that the tick
 * is positive. ToString prints all three values in the labelled-line layout shared by the other
 * models.
 */
using Newtonsoft.Json;


namespace BRARIVIA.Bybit.Models
{

	public class PriceFilter
	{
		[JsonProperty("min_price")]
		public decimal MinPrice
		{
			get
			{
				return this._minPrice;
			}
			set
			{
				this._minPrice = value;
			}
		}

		[JsonProperty("max_price")]
		public decimal MaxPrice
		{
			get
			{
				return this._maxPrice;
			}
			set
			{
				this._maxPrice = value;
			}
		}

		/// <summary>
		/// A missing tick_size key leaves this at zero. Decimal division by it throws
		/// DivideByZeroException, so a caller should check it before rounding a price with it.
		/// </summary>
		[JsonProperty("tick_size")]
		public decimal TickSize
		{
			get
			{
				return this._tickSize;
			}
			set
			{
				this._tickSize = value;
			}
		}

		public override string ToString()
		{
			var sb = new System.Text.StringBuilder(EmbeddedResourceReader.GetString(535925398));
			sb.AppendLine();
			sb.AppendLine(EmbeddedResourceReader.GetString(535946852) + EmbeddedResourceReader.GetString(535925437) + EmbeddedResourceReader.GetString(535937327) + this.MinPrice + EmbeddedResourceReader.GetString(535946907));
			sb.AppendLine(EmbeddedResourceReader.GetString(535946852) + EmbeddedResourceReader.GetString(535925324) + EmbeddedResourceReader.GetString(535937327) + this.MaxPrice + EmbeddedResourceReader.GetString(535946907));
			sb.AppendLine(EmbeddedResourceReader.GetString(535946852) + EmbeddedResourceReader.GetString(535925343) + EmbeddedResourceReader.GetString(535937327) + this.TickSize + EmbeddedResourceReader.GetString(535946907));
			sb.AppendLine(EmbeddedResourceReader.GetString(535946757));
			return sb.ToString();
		}

		private decimal _minPrice;
		private decimal _maxPrice;
		private decimal _tickSize;
	}
}
