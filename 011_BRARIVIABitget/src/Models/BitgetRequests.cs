/*
 * Request bodies for the exchange's REST calls and the private-stream login, serialized with
 * Newtonsoft.Json under the exchange's field names. Each class is a property bag that the caller
 * fills, and nothing here checks or signs the values. Sizes and prices go out as text, while
 * leverage goes out as a JSON number.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.Models;

/// <summary>Margin modes of a position.</summary>
public enum MarginMode
{
    /// <summary>
    /// The request classes carry the margin mode as a string, not as this enum.
    /// </summary>
    Crossed,
    Isolated
}

/// <summary>The login sent on the private stream.</summary>
public class BitgetSocketLoginRequest
{
    /// <summary>
    /// This is a computed property, so it is written when serializing and nothing can set it.
    /// </summary>
    [JsonProperty("op")]
    public string Operation => "login";

    /// <summary>
    /// The four credentials are kept out of the top-level JSON and appear only inside Args.
    /// </summary>
    [JsonIgnore]
    public string ApiKey { get; set; }

    [JsonIgnore]
    public string Passphrase { get; set; }

    [JsonIgnore]
    public string Timestamp { get; set; }

    [JsonIgnore]
    public string Sign { get; set; }

    /// <summary>
    /// Args is built anew on each read, so the login goes out as
    /// {"op":"login","args":[{"apiKey":…,"passphrase":…,"timestamp":…,"sign":…}]}, and the
    /// credentials must be set before serializing.
    /// </summary>
    [JsonProperty("args")]
    public object[] Args => new object[] { new { apiKey = ApiKey, passphrase = Passphrase, timestamp = Timestamp, sign = Sign } };
}

/// <summary>An order to place.</summary>
public class BitgetPlaceOrderRequest
{
    [JsonProperty("symbol")] public string Symbol { get; set; }
    [JsonProperty("productType")] public string ProductType { get; set; }
    [JsonProperty("marginMode")] public string MarginMode { get; set; }
    [JsonProperty("marginCoin")] public string MarginCoin { get; set; }
    /// <summary>
    /// Size and price are sent as text rather than as JSON numbers, so the caller decides their
    /// formatting.
    /// </summary>
    [JsonProperty("size")] public string Size { get; set; }
    [JsonProperty("price")] public string Price { get; set; }
    [JsonProperty("side")] public string Side { get; set; }
    [JsonProperty("orderType")] public string OrderType { get; set; }
    /// <summary>
    /// This is sent under the key "force", not "timeInForce".
    /// </summary>
    [JsonProperty("force")] public string TimeInForce { get; set; }
    [JsonProperty("clientOid")] public string ClientOrderId { get; set; }
    /// <summary>
    /// The preset exit prices are also text, sent together with the order.
    /// </summary>
    [JsonProperty("presetStopSurplusPrice")] public string PresetStopSurplusPrice { get; set; }
    [JsonProperty("presetStopLossPrice")] public string PresetStopLossPrice { get; set; }
}

/// <summary>An order to cancel.</summary>
public class BitgetCancelOrderRequest
{
    [JsonProperty("symbol")] public string Symbol { get; set; }
    [JsonProperty("productType")] public string ProductType { get; set; }
    [JsonProperty("marginCoin")] public string MarginCoin { get; set; }
    /// <summary>
    /// The order is named by the exchange's orderId, because this request has no clientOid field.
    /// </summary>
    [JsonProperty("orderId")] public string OrderId { get; set; }
}

/// <summary>A change of a symbol's margin mode.</summary>
public class BitgetChangeMarginModeRequest
{
    [JsonProperty("symbol")] public string Symbol { get; set; }
    [JsonProperty("productType")] public string ProductType { get; set; }
    [JsonProperty("marginCoin")] public string MarginCoin { get; set; }
    /// <summary>
    /// The margin mode is a string here, so the MarginMode enum above is not used by this request.
    /// </summary>
    [JsonProperty("marginMode")] public string MarginMode { get; set; }
}

/// <summary>A change of a symbol's leverage.</summary>
public class BitgetChangeMarginRequest
{
    [JsonProperty("symbol")] public string Symbol { get; set; }
    [JsonProperty("productType")] public string ProductType { get; set; }
    [JsonProperty("marginCoin")] public string MarginCoin { get; set; }
    /// <summary>
    /// Leverage is the only numeric field of these requests and is serialized as a JSON number.
    /// </summary>
    [JsonProperty("leverage")] public decimal Leverage { get; set; }
    /// <summary>
    /// This is the position side the leverage applies to, in the same form as the HoldSide
    /// constants.
    /// </summary>
    [JsonProperty("holdSide")] public string HoldSide { get; set; }
}
