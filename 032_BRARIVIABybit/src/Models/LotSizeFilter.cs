/*
 * Carries order quantity limits read from JSON: a maximum, a minimum, a step, and a separate
 * maximum stored under the post_only key. Values are kept as received. Nothing here rounds a
 * quantity to the step or clamps it to the limits, so any caller doing that must read these fields
 * itself. Missing keys leave zero.
 */
using Newtonsoft.Json;


namespace BRARIVIA.Bybit.Models
{

	public class LotSizeFilter
	{
		[JsonProperty("max_trading_qty")]
		public decimal MaxTradingQty
		{
			get
			{
				return this._maxTradingQty;
			}
			set
			{
				this._maxTradingQty = value;
			}
		}

		[JsonProperty("min_trading_qty")]
		public decimal MinTradingQty
		{
			get
			{
				return this._minTradingQty;
			}
			set
			{
				this._minTradingQty = value;
			}
		}

		/// <summary>
		/// A missing qty_step key leaves this at zero. Dividing a decimal quantity by it then
		/// throws DivideByZeroException, so a caller should check it first.
		/// </summary>
		[JsonProperty("qty_step")]
		public decimal QtyStep
		{
			get
			{
				return this._qtyStep;
			}
			set
			{
				this._qtyStep = value;
			}
		}

		[JsonProperty("post_only_max_trading_qty")]
		public decimal PostOnlyMaxTradingQty
		{
			get
			{
				return this._postOnlyMaxTradingQty;
			}
			set
			{
				this._postOnlyMaxTradingQty = value;
			}
		}

		/// <summary>
		/// Same layout as the other models: the header id for this class, four property lines with
		/// the shared prefix, separator and suffix ids, then the shared closing id.
		/// </summary>
		public override string ToString()
		{
			var sb = new System.Text.StringBuilder(EmbeddedResourceReader.GetString(535948583));
			sb.AppendLine();
			sb.AppendLine(EmbeddedResourceReader.GetString(535946852) + EmbeddedResourceReader.GetString(535925448) + EmbeddedResourceReader.GetString(535937327) + this.MaxTradingQty + EmbeddedResourceReader.GetString(535946907));
			sb.AppendLine(EmbeddedResourceReader.GetString(535946852) + EmbeddedResourceReader.GetString(535925460) + EmbeddedResourceReader.GetString(535937327) + this.MinTradingQty + EmbeddedResourceReader.GetString(535946907));
			sb.AppendLine(EmbeddedResourceReader.GetString(535946852) + EmbeddedResourceReader.GetString(535925472) + EmbeddedResourceReader.GetString(535937327) + this.QtyStep + EmbeddedResourceReader.GetString(535946907));
			sb.AppendLine(EmbeddedResourceReader.GetString(535946852) + EmbeddedResourceReader.GetString(535925490) + EmbeddedResourceReader.GetString(535937327) + this.PostOnlyMaxTradingQty + EmbeddedResourceReader.GetString(535946907));
			sb.AppendLine(EmbeddedResourceReader.GetString(535946757));
			return sb.ToString();
		}

		private decimal _maxTradingQty;
		private decimal _minTradingQty;
		private decimal _qtyStep;
		private decimal _postOnlyMaxTradingQty;
	}
}
