/*
 * Holds a leverage range and step read from JSON through the key on each JsonProperty attribute.
 * The properties pass values straight to their fields, with no check that the minimum is below the
 * maximum or that the step is positive. ToString prints the three values in the same labelled-line
 * layout as the other models, and any missing key leaves its value at zero.
 */
using Newtonsoft.Json;


namespace BRARIVIA.Bybit.Models
{

	public class LeverageFilter
	{
		[JsonProperty("min_leverage")]
		public decimal MinLeverage
		{
			get
			{
				return this._minLeverage;
			}
			set
			{
				this._minLeverage = value;
			}
		}

		[JsonProperty("max_leverage")]
		public decimal MaxLeverage
		{
			get
			{
				return this._maxLeverage;
			}
			set
			{
				this._maxLeverage = value;
			}
		}

		[JsonProperty("leverage_step")]
		public decimal LeverageStep
		{
			get
			{
				return this._leverageStep;
			}
			set
			{
				this._leverageStep = value;
			}
		}

		/// <summary>
		/// The header id belongs to this class only. The prefix, separator, suffix and closing ids
		/// are the same ones BybitWallet uses, so both dumps share one line layout.
		/// </summary>
		public override string ToString()
		{
			var sb = new System.Text.StringBuilder(EmbeddedResourceReader.GetString(535948648));
			sb.AppendLine();
			sb.AppendLine(EmbeddedResourceReader.GetString(535946852) + EmbeddedResourceReader.GetString(535948554) + EmbeddedResourceReader.GetString(535937327) + this.MinLeverage + EmbeddedResourceReader.GetString(535946907));
			sb.AppendLine(EmbeddedResourceReader.GetString(535946852) + EmbeddedResourceReader.GetString(535948320) + EmbeddedResourceReader.GetString(535937327) + this.MaxLeverage + EmbeddedResourceReader.GetString(535946907));
			sb.AppendLine(EmbeddedResourceReader.GetString(535946852) + EmbeddedResourceReader.GetString(535948568) + EmbeddedResourceReader.GetString(535937327) + this.LeverageStep + EmbeddedResourceReader.GetString(535946907));
			sb.AppendLine(EmbeddedResourceReader.GetString(535946757));
			return sb.ToString();
		}

		private decimal _minLeverage;
		private decimal _maxLeverage;
		private decimal _leverageStep;
	}
}
