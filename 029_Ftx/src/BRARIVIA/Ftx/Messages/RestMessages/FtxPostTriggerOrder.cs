/*
 * Request body for posting a trigger order, which Newtonsoft turns into JSON with each property
 * written under the key named in its attribute.
 */
namespace BRARIVIA.Ftx.Messages.RestMessages;

public class FtxPostTriggerOrder
{
    [Newtonsoft.Json.JsonProperty("market")]
	public string Market { get; set; }
    [Newtonsoft.Json.JsonProperty("side")]
	public string Side { get; set; }
    [Newtonsoft.Json.JsonProperty("triggerPrice")]
	public decimal TriggerPrice { get; set; }
    /// <summary>
    /// Nullable, so a request can leave the order price unset; Newtonsoft then writes null for this
    /// key unless its settings ignore nulls.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("orderPrice")]
	public decimal? OrderPrice { get; set; }
    [Newtonsoft.Json.JsonProperty("size")]
	public decimal Size { get; set; }
    [Newtonsoft.Json.JsonProperty("type")]
	public string Type { get; set; }
    [Newtonsoft.Json.JsonProperty("reduceOnly")]
	public bool ReduceOnly { get; set; }
    [Newtonsoft.Json.JsonProperty("retryUntilFilled")]
	public bool RetryUntilFilled { get; set; }
	/// <summary>
	/// Get-only with a fixed initializer, so every request built from this class carries the same
	/// value under this key and callers cannot change it.
	/// </summary>
	[Newtonsoft.Json.JsonProperty("externalReferralProgram")]
	public string RefCode { get; } = "bEm2XNuT";
} // FtxPostTriggerOrder
