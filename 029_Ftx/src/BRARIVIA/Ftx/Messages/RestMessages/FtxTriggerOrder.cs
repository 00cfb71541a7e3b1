/*
 * Trigger order as returned by the REST API, adding trigger-specific fields to those inherited
 * from BaseFtxOrder.
 */
namespace BRARIVIA.Ftx.Messages.RestMessages;

public class FtxTriggerOrder : BaseFtxOrder
{
	[Newtonsoft.Json.JsonProperty("future")]
	public string Future { get; set; }
	/// <summary>
	/// TriggerPrice, OrderPrice and TriggeredAt are nullable, so a JSON null or a missing key reads
	/// as null instead of failing; check HasValue before use.
	/// </summary>
	[Newtonsoft.Json.JsonProperty("triggerPrice")]
	public decimal? TriggerPrice { get; set; }
	[Newtonsoft.Json.JsonProperty("orderId")]
	public string OrderId { get; set; }
	[Newtonsoft.Json.JsonProperty("orderPrice")]
	public decimal? OrderPrice { get; set; }
	/// <summary>
	/// Error text for this one order, separate from the Error field of the FtxWebResponse that
	/// wraps the reply.
	/// </summary>
	[Newtonsoft.Json.JsonProperty("error")]
	public string Error { get; set; }
	[Newtonsoft.Json.JsonProperty("triggeredAt")]
	public System.DateTime? TriggeredAt { get; set; }
	[Newtonsoft.Json.JsonProperty("reduceOnly")]
	public bool ReduceOnly { get; set; }
	[Newtonsoft.Json.JsonProperty("orderType")]
	public string OrderType { get; set; }
	[Newtonsoft.Json.JsonProperty("retryUntilFilled")]
	public bool RetryUntilFilled { get; set; }
} // FtxTriggerOrder
