using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace BRARIVIA.Bittrex.Rest.V1_1.Model;

/// <summary>
/// Represents currency data for an individual currency.
/// </summary>
internal class CurrencyResult
{
    /// <summary>
    /// Currency
    /// </summary>
    [JsonProperty(PropertyName = "Currency", NullValueHandling = NullValueHandling.Ignore)]
    public string Currency { get; set; }

    /// <summary>
    /// Represents the long form currency name for the currency.
    ///
    /// Ex: Bitcoin, Faircoin, Veritaseum, etc..
    /// </summary>
    [JsonProperty(PropertyName = "CurrencyLong", NullValueHandling = NullValueHandling.Ignore)]
    public string CurrencyLong { get; set; }

    /// <summary>
    /// A currency specific value representing the minimum amount of blocks for transaction confirmation on the blockchain.
    /// </summary>
    [JsonProperty(PropertyName = "MinConfirmation", NullValueHandling = NullValueHandling.Ignore)]
    public int MinConfirmation { get; set; }

    /// <summary>
    /// Represents the amount of fees deducted from transfer of asset on the blockchain.
    /// </summary>
    [JsonProperty(PropertyName = "TxFee", NullValueHandling = NullValueHandling.Ignore)]
    public decimal TxFee { get; set; }

    /// <summary>
    /// Represents the state of transfers and markets in trading engine for this currency.
    /// </summary>
    [JsonProperty(PropertyName = "IsActive", NullValueHandling = NullValueHandling.Ignore)]
    public bool IsActive { get; set; }

    /// <summary>
    /// Represents wallet type for cryptocurrency.
    /// </summary>
    [JsonProperty(PropertyName = "CoinType", NullValueHandling = NullValueHandling.Ignore)]
    public string CoinType { get; set; }

    /// <summary>
    /// Represents the identifier of the transfer system that has been assigned to this currency (can represent token, wallet, etc.).
    /// </summary>
    [JsonProperty(PropertyName = "BaseAddress", NullValueHandling = NullValueHandling.Ignore)]
    public string BaseAddress { get; set; }

    /// <summary>
    /// If notice is set it indicates there is special events occurring that will impact the functionality for the given currency.
    /// </summary>
    [JsonProperty(PropertyName = "Notice", NullValueHandling = NullValueHandling.Ignore)]
    public DateTime Notice { get; set; }

    [OnError]
    private void OnNoticeError(StreamingContext context, ErrorContext errorContext)
    {
        if (Equals(errorContext.Member, "Notice"))
            errorContext.Handled = true;
    }
}
