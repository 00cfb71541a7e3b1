/*
 * Receives one product entry from a Newtonsoft.Json response and adds these fields to those
 * inherited from PhemexProductBase. Many values come in two forms, a string and an integer
 * property with a suffix, such as BaseTickSize and BaseTickSizeEv. Code reading the class should
 * use one form consistently, because nothing here checks that the two agree.
 */
namespace BRARIVIA.Phemex.RestMessages;

public class PhemexProduct:PhemexProductBase
{
    [Newtonsoft.Json.JsonProperty("contractSize")]
    public decimal ContractSize { get; set; }

    /// <summary>
    /// Numeric properties keep 0 when their key is absent from the JSON, so a 0 cannot be told
    /// apart from a missing value.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("lotSize")]
    public int LotSize { get; set; }

    /// <summary>
    /// MinPriceEp is an int while MaxPriceEp is a long; a JSON number above int.MaxValue
    /// (2147483647) in an int property makes deserialization throw, so widen the type if inputs can
    /// grow that large.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("minPriceEp")]
    public int MinPriceEp { get; set; }

    [Newtonsoft.Json.JsonProperty("maxPriceEp")]
    public long MaxPriceEp { get; set; }

    [Newtonsoft.Json.JsonProperty("maxOrderQty")]
    public int MaxOrderQty { get; set; }

    [Newtonsoft.Json.JsonProperty("baseCurrency")]
    public string BaseCurrency { get; set; }

    [Newtonsoft.Json.JsonProperty("baseTickSize")]
    public string BaseTickSize { get; set; }

    [Newtonsoft.Json.JsonProperty("baseTickSizeEv")]
    public int BaseTickSizeEv { get; set; }

    [Newtonsoft.Json.JsonProperty("quoteTickSize")]
    public string QuoteTickSize { get; set; }

    [Newtonsoft.Json.JsonProperty("quoteTickSizeEv")]
    public int QuoteTickSizeEv { get; set; }

    [Newtonsoft.Json.JsonProperty("baseQtyPrecision")]
    public int BaseQtyPrecision { get; set; }

    [Newtonsoft.Json.JsonProperty("quoteQtyPrecision")]
    public int QuoteQtyPrecision { get; set; }

    /// <summary>
    /// String values such as MinOrderValue stay null when their key is missing, so check them
    /// before parsing.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("minOrderValue")]
    public string MinOrderValue { get; set; }

    [Newtonsoft.Json.JsonProperty("minOrderValueEv")]
    public int MinOrderValueEv { get; set; }

    [Newtonsoft.Json.JsonProperty("maxBaseOrderSize")]
    public string MaxBaseOrderSize { get; set; }

    [Newtonsoft.Json.JsonProperty("maxBaseOrderSizeEv")]
    public long MaxBaseOrderSizeEv { get; set; }

    [Newtonsoft.Json.JsonProperty("maxOrderValue")]
    public string MaxOrderValue { get; set; }

    [Newtonsoft.Json.JsonProperty("maxOrderValueEv")]
    public long MaxOrderValueEv { get; set; }

    [Newtonsoft.Json.JsonProperty("defaultTakerFee")]
    public string DefaultTakerFee { get; set; }

    [Newtonsoft.Json.JsonProperty("defaultTakerFeeEr")]
    public int DefaultTakerFeeEr { get; set; }

    [Newtonsoft.Json.JsonProperty("defaultMakerFee")]
    public string DefaultMakerFee { get; set; }

    [Newtonsoft.Json.JsonProperty("defaultMakerFeeEr")]
    public int DefaultMakerFeeEr { get; set; }

    [Newtonsoft.Json.JsonProperty("ieoOpenPriceEp")]
    public long IeoOpenPriceEp { get; set; }

    [Newtonsoft.Json.JsonProperty("ieoInitDurationMs")]
    public int IeoInitDurationMs { get; set; }

    [Newtonsoft.Json.JsonProperty("buyPriceUpperLimitPct")]
    public int BuyPriceUpperLimitPct { get; set; }

    [Newtonsoft.Json.JsonProperty("sellPriceLowerLimitPct")]
    public int SellPriceLowerLimitPct { get; set; }
}
