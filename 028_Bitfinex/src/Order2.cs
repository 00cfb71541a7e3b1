/*
 * Maps one order record from the exchange's JSON into a typed object via Newtonsoft.Json
 * attributes that pair each property with its snake_case JSON key. The class has no logic of its
 * own, and nothing in it checks that the amount fields are consistent with each other.
 */
using Newtonsoft.Json;

internal class Order2
{
	#region Properties
	/// <summary>
	/// When these properties are deserialized, NullValueHandling.Ignore skips a JSON null, so a
	/// value type such as long, decimal or bool keeps its default of 0 or false instead of failing.
	/// </summary>
	[JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
	public long OrderId { get; set; }

	[JsonProperty(PropertyName = "symbol", NullValueHandling = NullValueHandling.Ignore)]
	public string Symbol { get; set; }

	[JsonProperty(PropertyName = "exchange", NullValueHandling = NullValueHandling.Ignore)]
	public string Exchange { get; set; }

	[JsonProperty(PropertyName = "price", NullValueHandling = NullValueHandling.Ignore)]
	public decimal Price { get; set; }

	[JsonProperty(PropertyName = "avg_execution_price", NullValueHandling = NullValueHandling.Ignore)]
	public decimal AverageExecutionPrice { get; set; }

	[JsonProperty(PropertyName = "side", NullValueHandling = NullValueHandling.Ignore)]
	public string Side { get; set; }

	[JsonProperty(PropertyName = "type", NullValueHandling = NullValueHandling.Ignore)]
	public string OrderType { get; set; }

	/// <summary>
	/// The timestamp is kept as the raw JSON string; no conversion to a date or number happens
	/// here.
	/// </summary>
	[JsonProperty(PropertyName = "timestamp", NullValueHandling = NullValueHandling.Ignore)]
	public string Timestamp { get; set; }

	/// <summary>
	/// A missing or null flag reads as false, so false cannot be told apart from an absent field.
	/// </summary>
	[JsonProperty(PropertyName = "is_live", NullValueHandling = NullValueHandling.Ignore)]
	public bool IsLive { get; set; }

	[JsonProperty(PropertyName = "is_cancelled", NullValueHandling = NullValueHandling.Ignore)]
	public bool IsCancelled { get; set; }

	[JsonProperty(PropertyName = "is_hidden", NullValueHandling = NullValueHandling.Ignore)]
	public bool IsHidden { get; set; }

	[JsonProperty(PropertyName = "was_forced", NullValueHandling = NullValueHandling.Ignore)]
	public bool WasForced { get; set; }

	[JsonProperty(PropertyName = "original_amount", NullValueHandling = NullValueHandling.Ignore)]
	public decimal OriginalAmount { get; set; }

	[JsonProperty(PropertyName = "remaining_amount", NullValueHandling = NullValueHandling.Ignore)]
	public decimal RemainingAmount { get; set; }

	[JsonProperty(PropertyName = "executed_amount", NullValueHandling = NullValueHandling.Ignore)]
	public decimal ExecutedAmount { get; set; }
	#endregion
}
