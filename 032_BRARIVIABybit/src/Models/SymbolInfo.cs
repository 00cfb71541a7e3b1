using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Text;

namespace BRARIVIA.Bybit.Models;

/// <summary>
/// Represents info about symbol that is base part of dom
/// </summary>
public class SymbolInfo
{
  /// <summary>
  /// Represents trade pair
  /// </summary>
  [JsonProperty("name")]
  public string Name { get; set; }
  /// <summary>
  /// Represents alias, example BTC/USDT
  /// </summary>
  [JsonProperty("alias")]
  public string Alias { get; set; }
  /// <summary>
  /// Represents trade status
  /// </summary>
  [JsonProperty("status"), JsonConverter(typeof(StringEnumConverter))]
  public BybitSymbolStatus Status { get; set; }
  /// <summary>
  /// Represents base currency
  /// </summary>
  [JsonProperty("base_currency")]
  public string BaseCurrency { get; set; }
  /// <summary>
  /// Represents quote currency
  /// </summary>
  [JsonProperty("quote_currency")]
  public string QuoteCurrency { get; set; }
  /// <summary>
  /// Represents scale of price
  /// </summary>
  [JsonProperty("price_scale")]
  public decimal PriceScale { get; set; }
  /// <summary>
  /// Reprsents taker fee
  /// </summary>
  [JsonProperty("taker_fee")]
  public decimal TakerFee { get; set; }
  /// <summary>
  /// Represents maker fee
  /// </summary>
  [JsonProperty("maker_fee")]
  public decimal MakerFee { get; set; }
  /// <summary>
  /// Reprsents funding interval
  /// </summary>
  [JsonProperty("funding_interval")]
  public decimal FundingInterval { get; set; }
  /// <summary>
  /// Represents leverage filter
  /// </summary>
  [JsonProperty("leverage_filter")]
  public LeverageFilter LeverageFilter { get; set; }
  /// <summary>
  /// Represents price filter
  /// </summary>
  [JsonProperty("price_filter")]
  public PriceFilter PriceFilter { get; set; }
  /// <summary>
  /// Represents lot size filter
  /// </summary>
  [JsonProperty("lot_size_filter")]
  public LotSizeFilter LotSizeFilter { get; set; }

  /// <summary>
  /// Decimals of the price, from its scale
  /// </summary>
  [JsonIgnore]
  public int Digits => (int)PriceScale;

  /// <summary>
  /// Price step, from the price filter
  /// </summary>
  [JsonIgnore]
  public decimal PipSize => PriceFilter?.TickSize ?? 0;

  /// <inheritdoc />
  public override string ToString()
  {
    // The header is seeded without a line break, so the AppendLine call below ends it; each field
    // then starts with its own "\n", leaving a blank line between entries.
    StringBuilder stringBuilder = new(value: "[SymbolInfo]");
    stringBuilder.AppendLine();
    // Every field ends with "|" so an empty or null value still shows where it stops, for example
    // "Alias:|".
    stringBuilder.AppendLine($"\nName:{Name}|");
    stringBuilder.AppendLine($"\nAlias:{Alias}|");
    // Status, BC and QC use a double colon while the other fields use one; any parser of this text
    // must accept both.
    stringBuilder.AppendLine($"\nStatus::{Status}|");
    stringBuilder.AppendLine($"\nBC::{BaseCurrency}|");
    stringBuilder.AppendLine($"\nQC::{QuoteCurrency}|");
    stringBuilder.AppendLine($"\nPriceScale:{PriceScale}|");
    stringBuilder.AppendLine($"\nTakerFee:{TakerFee}|");
    stringBuilder.AppendLine($"\nMakerFee:{MakerFee}|");
    stringBuilder.AppendLine($"\nFundingInterval:{FundingInterval}|");
    // The nested filters are printed through their own ToString, and a null filter prints as
    // nothing before the "|".
    stringBuilder.AppendLine($"\nLeverage:{LeverageFilter}|");
    stringBuilder.AppendLine($"\nPrice:{PriceFilter}|");
    stringBuilder.AppendLine($"\nLotSize:{LotSizeFilter}|");
    // The closing tag is followed by a line break, so the result always ends with a newline.
    stringBuilder.AppendLine(value: "[/SymbolInfo]");
    return stringBuilder.ToString();
  }
}
