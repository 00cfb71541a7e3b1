/*
 * Holds one trigger order read from a REST JSON reply: Newtonsoft.Json fills each property from
 * the key in its JsonProperty attribute, and keys missing from the reply leave the property null.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.RestMessages;

public class TriggerOrder
{
	[JsonProperty("orderId")]
	public string OrderId { get; set; }

	[JsonProperty("symbol")]
	public string Symbol { get; set; }

	[JsonProperty("marginCoin")]
	public string MarginCoin { get; set; }

	[JsonProperty("size")]
	public string Size { get; set; }

	[JsonProperty("executePrice")]
	public string ExecutePrice { get; set; }

	[JsonProperty("triggerPrice")]
	public string TriggerPrice { get; set; }

	[JsonProperty("status")]
	public string Status { get; set; }

	[JsonProperty("orderType")]
	public string OrderType { get; set; }

	[JsonProperty("planType")]
	public string PlanType { get; set; }

	[JsonProperty("side")]
	public string Side { get; set; }

	[JsonProperty("triggerType")]
	public string TriggerType { get; set; }

	[JsonProperty("presetTakeProfitPrice")]
	public string PresetTakeProfitPrice { get; set; }

	[JsonProperty("presetTakeLossPrice")]
	public string PresetTakeLossPrice { get; set; }

	/// <summary>
	/// Time is filled from the cTime key and kept as text, so callers must parse it themselves.
	/// </summary>
	[JsonProperty("cTime")]
	public string Time { get; set; }
}
