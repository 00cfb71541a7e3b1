using Newtonsoft.Json;

namespace BRARIVIA.Phemex.RestMessages;

/// <summary>
/// Abstract base holding the fields shared by every product kind; concrete product types add their
/// own. Several numeric-looking values (TickSize, DefaultLeverage, MaxOrderQtyRq) are mapped as
/// strings, so callers parse them and must handle an absent or malformed value themselves.
/// PriceScale and RatioScale are plain integers here; any scaling of Ev or Er values is applied
/// outside this class. Missing JSON fields leave ints at 0, bools at false and strings null, which
/// cannot be told apart from a real zero.
/// </summary>
public abstract class PhemexProductBase
{
  /// <summary>
  /// Enables unique identification of the product (ex. BTCUSD)
  /// </summary>
  [JsonProperty("symbol")]
  public string Symbol { get; set; }

  /// <summary>
  /// Product code
  /// </summary>
  [JsonProperty("code")]
  public int Code { get; set; }

  /// <summary>
  /// Product type
  /// </summary>
  /// <remarks>
  /// Perpetual<br/>
  /// <br/>
  /// Enum: "Perpetual" "Futures" "Spot"
  /// </remarks>
  [JsonProperty("type")]
  public string Type { get; set; }

  /// <summary>
  /// Used for Front End display. Fits best productname.
  /// </summary>
  [JsonProperty("displaySymbol")]
  public string DisplaySymbol { get; set; }

  /// <summary>
  /// The symbol of index price
  /// </summary>
  [JsonProperty("indexSymbol")]
  public string IndexSymbol { get; set; }

  /// <summary>
  /// Symbol of reference market price
  /// </summary>
  [JsonProperty("markSymbol")]
  public string MarkSymbol { get; set; }

  /// <summary>
  /// The symbol of edge of oscillating funding rate
  /// </summary>
  [JsonProperty("fundingRateSymbol")]
  public string FundingRateSymbol { get; set; }

  /// <summary>
  /// The symbol of edge of oscillating funding rate 8h
  /// </summary>
  [JsonProperty("fundingRate8hSymbol")]
  public string FundingRate8hSymbol { get; set; }

  /// <summary>
  /// The underlying assets of the contract
  /// </summary>
  [JsonProperty("contractUnderlyingAssets")]
  public string ContractUnderlyingAssets { get; set; }

  /// <summary>
  /// Currency in which the product is settled
  /// </summary>
  [JsonProperty("settleCurrency")]
  public string SettleCurrency { get; set; }

  /// <summary>
  /// Quote currency of the product
  /// </summary>
  [JsonProperty("quoteCurrency")]
  public string QuoteCurrency { get; set; }

  /// <summary>
  /// The minimum price movement of the contract
  /// </summary>
  /// <remarks>
  /// Decimal
  /// </remarks>
  [JsonProperty("tickSize")]
  public string TickSize { get; set; }

  /// <summary>
  /// Price scale used for price fields
  /// </summary>
  [JsonProperty("priceScale")]
  public int PriceScale { get; set; }

  /// <summary>
  /// Ratio Scale
  /// </summary>
  [JsonProperty("ratioScale")]
  public int RatioScale { get; set; }

  /// <summary>
  /// Number of decimal of price field (Can be get from tickSize)
  /// </summary>
  [JsonProperty("pricePrecision")]
  public int PricePrecision { get; set; }

  /// <summary>
  /// Description of the product
  /// </summary>
  [JsonProperty("description")]
  public string Description { get; set; }

  /// <summary>
  /// Status of the product
  /// </summary>
  [JsonProperty("status")]
  public string Status { get; set; }

  /// <summary>
  /// Minimum quantity of conditional and market order
  /// </summary>
  /// <remarks>
  /// Decimal
  /// </remarks>
  [JsonProperty("tipOrderQty")]
  public decimal TipOrderQty { get; set; }

  /// <summary>
  /// Time of product created/listed
  /// </summary>
  [JsonProperty("listTime")]
  public long ListTime { get; set; }

  /// <summary>
  /// Whether the contract is in the top 20 by volume
  /// </summary>
  [JsonProperty("majorSymbol")]
  public bool MajorSymbol { get; set; }

  /// <summary>
  /// The default leverage that user can get when first trade the product (cross margined)
  /// </summary>
  [JsonProperty("defaultLeverage")]
  public string DefaultLeverage { get; set; }

  /// <summary>
  /// Hours of funding rate interval
  /// </summary>
  [JsonProperty("fundingInterval")]
  public int FundingInterval { get; set; }

  /// <summary>
  /// Value of the maxOrderQty field that application sends must be in the range
  /// [0, maxOrderQtyRq]. If value is 0, no validation needed
  /// </summary>
  /// <remarks>
  /// Integer
  /// </remarks>
  [JsonProperty("maxOrderQtyRq")]
  public string MaxOrderQtyRq { get; set; }
}
