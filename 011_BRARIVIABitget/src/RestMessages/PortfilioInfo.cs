/*
 * Deserializes one account entry per margin coin, with every amount parsed as a decimal.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.RestMessages;

/// <summary>
/// One margin coin of the account list; map it with ToMarginBlock.
/// </summary>
public class PortfilioInfo
{
    [JsonProperty("marginCoin")]
    public string MarginCoin { get; set; }

    [JsonProperty("locked")]
    public decimal Locked { get; set; }

    /// <summary>
    /// Available and AvailableBalance are separate exchange fields and are kept exactly as given.
    /// </summary>
    [JsonProperty("available")]
    public decimal Available { get; set; }

    [JsonProperty("availableBalance")]
    public decimal AvailableBalance { get; set; }

    [JsonProperty("fixedMaxAvailable")]
    public decimal FixedMaxAvailable { get; set; }

    [JsonProperty("maxTransferOut")]
    public decimal MaxTransferOut { get; set; }

    [JsonProperty("equity")]
    public decimal Equity { get; set; }
}
