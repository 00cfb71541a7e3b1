using System;
using Newtonsoft.Json;

namespace BRARIVIA.Bittrex.Rest.V1_1.Model;

/// <summary>
/// Represents the entity balance as it corresponds for individual currency.
/// </summary>
internal class BalanceResult : IBalance
{
    /// <summary>
    /// Currency
    /// </summary>
    [JsonProperty(PropertyName = "Currency", NullValueHandling = NullValueHandling.Ignore)]
    public string Currency { get; set; }

    /// <summary>
    /// Balance.
    /// </summary>
    [JsonProperty(PropertyName = "Balance", NullValueHandling = NullValueHandling.Ignore)]
    public decimal Balance { get; set; }

    /// <summary>
    /// Available balance.
    /// </summary>
    [JsonProperty(PropertyName = "Available", NullValueHandling = NullValueHandling.Ignore)]
    public decimal Available { get; set; }

    /// <summary>
    /// Pending.
    /// </summary>
    [JsonProperty(PropertyName = "Pending", NullValueHandling = NullValueHandling.Ignore)]
    public decimal Pending { get; set; }

    /// <summary>
    /// CryptoAddress.
    /// </summary>
    [JsonProperty(PropertyName = "CryptoAddress", NullValueHandling = NullValueHandling.Ignore)]
    public string CryptoAddress { get; set; }

    /// <summary>
    /// Requested.
    /// </summary>
    [JsonProperty(PropertyName = "Requested", NullValueHandling = NullValueHandling.Ignore)]
    public bool Requested { get; set; }

    /// <summary>
    /// Uuid.
    /// </summary>
    [JsonProperty(PropertyName = "Uuid", NullValueHandling = NullValueHandling.Ignore)]
    public Guid Uuid { get; set; }
}
