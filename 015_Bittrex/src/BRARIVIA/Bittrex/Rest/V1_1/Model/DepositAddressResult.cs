using Newtonsoft.Json;

namespace BRARIVIA.Bittrex.Rest.V1_1.Model;

/// <summary>
/// Deposit addres result class.
/// </summary>
internal class DepositAddressResult
{
    /// <summary>
    /// Currency.
    /// </summary>
    [JsonProperty(PropertyName = "Currency", NullValueHandling = NullValueHandling.Ignore)]
    public string Currency { get; set; }

    /// <summary>
    /// Address
    /// </summary>
    [JsonProperty(PropertyName = "Address", NullValueHandling = NullValueHandling.Ignore)]
    public string Address { get; set; }
}
