/*
 * Holds the request bodies for new market, limit, stop and stop-limit orders. Each constructor
 * picks its endpoint path from one flag: the collateral (margin) endpoint or the spot one.
 * Newtonsoft then writes the properties under the exchange's JSON names. Amounts and prices travel
 * as strings, so their formatting is set by whoever fills them.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Whitebit.RestMessages;

/// <summary>
/// A new market order; a margin one goes to the collateral account's endpoint.
/// </summary>
public class PlaceMarketRequest : RequestBody
{
    public PlaceMarketRequest(bool isMargin)
    {
        // The path is built once, at construction: "/" followed by the chosen endpoint. For
        // example, isMargin true gives "/" + UrlPlaceCollateralMarket.
        RequestUrl = "/" + (isMargin ? RestUrls.UrlPlaceCollateralMarket : RestUrls.UrlPlaceSpotMarket);
    }

    [JsonProperty("market")]
    public string Market { get; set; }

    [JsonProperty("side")]
    public string Side { get; set; }

    [JsonProperty("amount")]
    public string Amount { get; set; }

    /// <summary>
    /// This property is named ClientId but is written as "clientOrderId", the same key that
    /// PlaceLimitRequest's ClientOrderId uses.
    /// </summary>
    [JsonProperty("clientOrderId")]
    public string ClientId { get; set; }
}

public class PlaceLimitRequest : RequestBody
{
    public PlaceLimitRequest(bool isMargin)
    {
        RequestUrl = "/" + (isMargin ? RestUrls.UrlPlaceCollateralLimit : RestUrls.UrlPlaceSpotLimit);
    }

    [JsonProperty("market")]
    public string Market { get; set; }

    [JsonProperty("side")]
    public string Side { get; set; }

    [JsonProperty("amount")]
    public string Amount { get; set; }

    [JsonProperty("price")]
    public string Price { get; set; }

    /// <summary>
    /// PostOnly is a plain bool, so it is always written, as false when left unset.
    /// </summary>
    [JsonProperty("postOnly")]
    public bool PostOnly { get; set; }

    [JsonProperty("clientOrderId")]
    public string ClientOrderId { get; set; }
}

public class PlaceStopOrderRequest : RequestBody
{
    public PlaceStopOrderRequest(bool isMargin)
    {
        RequestUrl = "/" + (isMargin ? RestUrls.UrlPlaceCollateralStop : RestUrls.UrlPlaceStop);
    }

    [JsonProperty("market")]
    public string Market { get; set; }

    [JsonProperty("side")]
    public string Side { get; set; }

    [JsonProperty("amount")]
    public string Amount { get; set; }

    [JsonProperty("activation_price")]
    public string ActivationPrice { get; set; }

    [JsonProperty("clientOrderId")]
    public string ClientId { get; set; }
}

public class PlaceStopLimitOrderRequest : RequestBody
{
    public PlaceStopLimitOrderRequest(bool isMargin)
    {
        // Of these requests, only this one carries both a limit price and an activation price.
        RequestUrl = "/" + (isMargin ? RestUrls.UrlPlaceCollateralStopLimit : RestUrls.UrlPlaceStopLimit);
    }

    [JsonProperty("market")]
    public string Market { get; set; }

    [JsonProperty("side")]
    public string Side { get; set; }

    [JsonProperty("amount")]
    public string Amount { get; set; }

    [JsonProperty("price")]
    public string Price { get; set; }

    [JsonProperty("activation_price")]
    public string ActivationPrice { get; set; }

    [JsonProperty("clientOrderId")]
    public string ClientId { get; set; }
}
