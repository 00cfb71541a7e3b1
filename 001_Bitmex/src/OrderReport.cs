/*
 * Maps one order record from JSON with camelCase keys onto typed properties for Newtonsoft.Json.
 * Every property carries NullValueHandling.Ignore, so a null JSON value is skipped on reading and
 * a null property is left out on writing. Quantities and prices are nullable decimals, so absent
 * fields stay null rather than becoming zero. The non-nullable Account, WorkingIndicator and
 * Timestamp instead keep their type defaults when missing, and they are always written.
 */
using System;
using Newtonsoft.Json;

internal sealed class OrderReport
{
	[JsonProperty(PropertyName = "orderID", NullValueHandling = NullValueHandling.Ignore)]
	public string OrderId { get; set; }

	[JsonProperty(PropertyName = "clOrdID", NullValueHandling = NullValueHandling.Ignore)]
	public string ClOrdId { get; set; }

	[JsonProperty(PropertyName = "clOrdLinkID", NullValueHandling = NullValueHandling.Ignore)]
	public string ClOrdLinkId { get; set; }

	/// <summary>
	/// Non-nullable, so a missing or null account reads as 0, and the value is always emitted
	/// because Ignore only drops nulls.
	/// </summary>
	[JsonProperty(PropertyName = "account", NullValueHandling = NullValueHandling.Ignore)]
	public long Account { get; set; }

	[JsonProperty(PropertyName = "symbol", NullValueHandling = NullValueHandling.Ignore)]
	public string Symbol { get; set; }

	[JsonProperty(PropertyName = "side", NullValueHandling = NullValueHandling.Ignore)]
	public string Side { get; set; }

	/// <summary>
	/// The simple* quantities are separate from orderQty, leavesQty and cumQty; each is nullable
	/// and is filled only from its own JSON key.
	/// </summary>
	[JsonProperty(PropertyName = "simpleOrderQty", NullValueHandling = NullValueHandling.Ignore)]
	public decimal? SimpleOrderQty { get; set; }

	[JsonProperty(PropertyName = "orderQty", NullValueHandling = NullValueHandling.Ignore)]
	public decimal? OrderQty { get; set; }

	/// <summary>
	/// Stays null, not 0, when the JSON omits price, so an unpriced order can be told apart from a
	/// zero price.
	/// </summary>
	[JsonProperty(PropertyName = "price", NullValueHandling = NullValueHandling.Ignore)]
	public decimal? Price { get; set; }

	[JsonProperty(PropertyName = "displayQty", NullValueHandling = NullValueHandling.Ignore)]
	public decimal? DisplayQty { get; set; }

	[JsonProperty(PropertyName = "stopPx", NullValueHandling = NullValueHandling.Ignore)]
	public decimal? StopPx { get; set; }

	[JsonProperty(PropertyName = "pegOffsetValue", NullValueHandling = NullValueHandling.Ignore)]
	public decimal? PegOffsetValue { get; set; }

	[JsonProperty(PropertyName = "pegPriceType", NullValueHandling = NullValueHandling.Ignore)]
	public string PegPriceType { get; set; }

	[JsonProperty(PropertyName = "currency", NullValueHandling = NullValueHandling.Ignore)]
	public string Currency { get; set; }

	[JsonProperty(PropertyName = "settlCurrency", NullValueHandling = NullValueHandling.Ignore)]
	public string SettlCurrency { get; set; }

	[JsonProperty(PropertyName = "ordType", NullValueHandling = NullValueHandling.Ignore)]
	public string OrdType { get; set; }

	[JsonProperty(PropertyName = "timeInForce", NullValueHandling = NullValueHandling.Ignore)]
	public string TimeInForce { get; set; }

	[JsonProperty(PropertyName = "execInst", NullValueHandling = NullValueHandling.Ignore)]
	public string ExecInst { get; set; }

	[JsonProperty(PropertyName = "contingencyType", NullValueHandling = NullValueHandling.Ignore)]
	public string ContingencyType { get; set; }

	[JsonProperty(PropertyName = "exDestination", NullValueHandling = NullValueHandling.Ignore)]
	public string ExDestination { get; set; }

	[JsonProperty(PropertyName = "ordStatus", NullValueHandling = NullValueHandling.Ignore)]
	public string OrdStatus { get; set; }

	/// <summary>
	/// Typed as a string, so a JSON string value is kept verbatim rather than being parsed into a
	/// flag.
	/// </summary>
	[JsonProperty(PropertyName = "triggered", NullValueHandling = NullValueHandling.Ignore)]
	public string Triggered { get; set; }

	/// <summary>
	/// A missing or null value reads as false, which cannot be told apart from an explicit false.
	/// </summary>
	[JsonProperty(PropertyName = "workingIndicator", NullValueHandling = NullValueHandling.Ignore)]
	public bool WorkingIndicator { get; set; }

	[JsonProperty(PropertyName = "ordRejReason", NullValueHandling = NullValueHandling.Ignore)]
	public string OrdRejReason { get; set; }

	[JsonProperty(PropertyName = "simpleLeavesQty", NullValueHandling = NullValueHandling.Ignore)]
	public decimal? SimpleLeavesQty { get; set; }

	[JsonProperty(PropertyName = "leavesQty", NullValueHandling = NullValueHandling.Ignore)]
	public decimal? LeavesQty { get; set; }

	[JsonProperty(PropertyName = "simpleCumQty", NullValueHandling = NullValueHandling.Ignore)]
	public decimal? SimpleCumQty { get; set; }

	[JsonProperty(PropertyName = "cumQty", NullValueHandling = NullValueHandling.Ignore)]
	public decimal? CumQty { get; set; }

	[JsonProperty(PropertyName = "avgPx", NullValueHandling = NullValueHandling.Ignore)]
	public decimal? AvgPx { get; set; }

	[JsonProperty(PropertyName = "multiLegReportingType", NullValueHandling = NullValueHandling.Ignore)]
	public string MultiLegReportingType { get; set; }

	[JsonProperty(PropertyName = "text", NullValueHandling = NullValueHandling.Ignore)]
	public string Text { get; set; }

	/// <summary>
	/// Nullable, unlike Timestamp, so a record with no transaction time keeps null here.
	/// </summary>
	[JsonProperty(PropertyName = "transactTime", NullValueHandling = NullValueHandling.Ignore)]
	public DateTime? TransactTime { get; set; }

	/// <summary>
	/// If the value is absent or null, this stays DateTime.MinValue; Newtonsoft parses ISO 8601
	/// strings into DateTime by default.
	/// </summary>
	[JsonProperty(PropertyName = "timestamp", NullValueHandling = NullValueHandling.Ignore)]
	public DateTime Timestamp { get; set; }
}
