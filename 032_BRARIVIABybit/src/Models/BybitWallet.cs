/*
 * Holds one wallet snapshot read from JSON. Newtonsoft.Json fills each decimal property through
 * the snake_case key named in its JsonProperty attribute, and each property just reads or writes
 * its private backing field with no checks. ToString then prints every field in declaration order,
 * one line each, built from text pieces looked up by numeric id in EmbeddedResourceReader. A field
 * missing from the JSON keeps the decimal default of zero, so a real zero cannot be told apart
 * from an absent value.
 */
using Newtonsoft.Json;


namespace BRARIVIA.Bybit.Models
{

	public class BybitWallet
	{
		/// <summary>
		/// The attribute text must match the incoming key exactly. Renaming the C# property leaves
		/// deserialization unchanged, but editing the quoted key stops this value from being
		/// filled.
		/// </summary>
		[JsonProperty("equity")]
		public decimal Equity
		{
			get
			{
				return this._equity;
			}
			set
			{
				this._equity = value;
			}
		}

		[JsonProperty("available_balance")]
		public decimal AvailableBalance
		{
			get
			{
				return this._availableBalance;
			}
			set
			{
				this._availableBalance = value;
			}
		}

		[JsonProperty("used_margin")]
		public decimal UsedMargin
		{
			get
			{
				return this._usedMargin;
			}
			set
			{
				this._usedMargin = value;
			}
		}

		[JsonProperty("order_margin")]
		public decimal OrderMargin
		{
			get
			{
				return this._orderMargin;
			}
			set
			{
				this._orderMargin = value;
			}
		}

		[JsonProperty("position_margin")]
		public decimal PositionMargin
		{
			get
			{
				return this._positionMargin;
			}
			set
			{
				this._positionMargin = value;
			}
		}

		[JsonProperty("occ_closing_fee")]
		public decimal OccClosingFee
		{
			get
			{
				return this._occClosingFee;
			}
			set
			{
				this._occClosingFee = value;
			}
		}

		[JsonProperty("occ_funding_fee")]
		public decimal OccFundingFee
		{
			get
			{
				return this._occFundingFee;
			}
			set
			{
				this._occFundingFee = value;
			}
		}

		/// <summary>
		/// BybitWalletInfo maps the same wallet_balance and available_balance keys to nullable
		/// decimals. Here they are plain decimals, so a missing key gives 0 rather than null.
		/// </summary>
		[JsonProperty("wallet_balance")]
		public decimal WalletBalance
		{
			get
			{
				return this._walletBalance;
			}
			set
			{
				this._walletBalance = value;
			}
		}

		[JsonProperty("realised_pnl")]
		public decimal RealisedPnl
		{
			get
			{
				return this._realisedPnl;
			}
			set
			{
				this._realisedPnl = value;
			}
		}

		[JsonProperty("unrealised_pnl")]
		public decimal UnrealisedPnl
		{
			get
			{
				return this._unrealisedPnl;
			}
			set
			{
				this._unrealisedPnl = value;
			}
		}

		[JsonProperty("cum_realised_pnl")]
		public decimal CumRealisedPnl
		{
			get
			{
				return this._cumRealisedPnl;
			}
			set
			{
				this._cumRealisedPnl = value;
			}
		}

		[JsonProperty("given_cash")]
		public decimal GivenCash
		{
			get
			{
				return this._givenCash;
			}
			set
			{
				this._givenCash = value;
			}
		}

		[JsonProperty("service_cash")]
		public decimal ServiceCash
		{
			get
			{
				return this._serviceCash;
			}
			set
			{
				this._serviceCash = value;
			}
		}

		/// <summary>
		/// Builds a multi-line dump: a header string from one id, a line break, one line per
		/// property, then a closing string. Every property line uses the same three ids in the same
		/// order: one before the label, one between the label and the value, and one after the
		/// value. Only the label id changes from line to line, so editing one of those shared
		/// resources changes every line here and in the filter models.
		/// </summary>
		public override string ToString()
		{
			var sb = new System.Text.StringBuilder(EmbeddedResourceReader.GetString(535948794));
			sb.AppendLine();
			// The decimal is turned into text by string concatenation, which uses the current
			// culture. The decimal separator in the output can therefore differ between machines.
			sb.AppendLine(EmbeddedResourceReader.GetString(535946852) + EmbeddedResourceReader.GetString(535948673) + EmbeddedResourceReader.GetString(535937327) + this.Equity + EmbeddedResourceReader.GetString(535946907));
			sb.AppendLine(EmbeddedResourceReader.GetString(535946852) + EmbeddedResourceReader.GetString(535948690) + EmbeddedResourceReader.GetString(535937327) + this.AvailableBalance + EmbeddedResourceReader.GetString(535946907));
			sb.AppendLine(EmbeddedResourceReader.GetString(535946852) + EmbeddedResourceReader.GetString(535948733) + EmbeddedResourceReader.GetString(535937327) + this.UsedMargin + EmbeddedResourceReader.GetString(535946907));
			sb.AppendLine(EmbeddedResourceReader.GetString(535946852) + EmbeddedResourceReader.GetString(535949154) + EmbeddedResourceReader.GetString(535937327) + this.OrderMargin + EmbeddedResourceReader.GetString(535946907));
			sb.AppendLine(EmbeddedResourceReader.GetString(535946852) + EmbeddedResourceReader.GetString(535949278) + EmbeddedResourceReader.GetString(535937327) + this.PositionMargin + EmbeddedResourceReader.GetString(535946907));
			sb.AppendLine(EmbeddedResourceReader.GetString(535946852) + EmbeddedResourceReader.GetString(535949194) + EmbeddedResourceReader.GetString(535937327) + this.OccClosingFee + EmbeddedResourceReader.GetString(535946907));
			sb.AppendLine(EmbeddedResourceReader.GetString(535946852) + EmbeddedResourceReader.GetString(535949206) + EmbeddedResourceReader.GetString(535937327) + this.OccFundingFee + EmbeddedResourceReader.GetString(535946907));
			sb.AppendLine(EmbeddedResourceReader.GetString(535946852) + EmbeddedResourceReader.GetString(535949168) + EmbeddedResourceReader.GetString(535937327) + this.WalletBalance + EmbeddedResourceReader.GetString(535946907));
			sb.AppendLine(EmbeddedResourceReader.GetString(535946852) + EmbeddedResourceReader.GetString(535949096) + EmbeddedResourceReader.GetString(535937327) + this.RealisedPnl + EmbeddedResourceReader.GetString(535946907));
			sb.AppendLine(EmbeddedResourceReader.GetString(535946852) + EmbeddedResourceReader.GetString(535949084) + EmbeddedResourceReader.GetString(535937327) + this.UnrealisedPnl + EmbeddedResourceReader.GetString(535946907));
			sb.AppendLine(EmbeddedResourceReader.GetString(535946852) + EmbeddedResourceReader.GetString(535949110) + EmbeddedResourceReader.GetString(535937327) + this.CumRealisedPnl + EmbeddedResourceReader.GetString(535946907));
			sb.AppendLine(EmbeddedResourceReader.GetString(535946852) + EmbeddedResourceReader.GetString(535948618) + EmbeddedResourceReader.GetString(535937327) + this.GivenCash + EmbeddedResourceReader.GetString(535946907));
			sb.AppendLine(EmbeddedResourceReader.GetString(535946852) + EmbeddedResourceReader.GetString(535948634) + EmbeddedResourceReader.GetString(535937327) + this.ServiceCash + EmbeddedResourceReader.GetString(535946907));
			// The closing line reuses the same id as the closing line of every other model's
			// ToString.
			sb.AppendLine(EmbeddedResourceReader.GetString(535946757));
			return sb.ToString();
		}

		/// <summary>
		/// The backing fields start at zero. Only the property setters above write them.
		/// </summary>
		private decimal _equity;
		private decimal _availableBalance;
		private decimal _usedMargin;
		private decimal _orderMargin;
		private decimal _positionMargin;
		private decimal _occClosingFee;
		private decimal _occFundingFee;
		private decimal _walletBalance;
		private decimal _realisedPnl;
		private decimal _unrealisedPnl;
		private decimal _cumRealisedPnl;
		private decimal _givenCash;
		private decimal _serviceCash;
	}
}
