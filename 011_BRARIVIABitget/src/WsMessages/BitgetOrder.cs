/*
 * Holds one order record from the WebSocket feed, filled by Newtonsoft.Json from the short wire
 * keys named in each JsonProperty attribute, so match the feed by key rather than by property
 * name.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.WsMessages;

public class BitgetOrder
{
	[JsonProperty("accFillSz")]
	public string AccFillSize { get; set; }

	/// <summary>
	/// cTime and uTime bind to long, unlike the text fields, and a missing key leaves zero.
	/// </summary>
	[JsonProperty("cTime")]
	public long Time { get; set; }

	[JsonProperty("clOrdId")]
	public string ClientId { get; set; }

	[JsonProperty("force")]
	public string Force { get; set; }

	[JsonProperty("instId")]
	public string InstId { get; set; }

	[JsonProperty("lever")]
	public string Leverage { get; set; }

	[JsonProperty("notionalUsd")]
	public string NotionalUsd { get; set; }

	[JsonProperty("ordId")]
	public string OrderId { get; set; }

	[JsonProperty("ordType")]
	public string OrdType { get; set; }

	/// <summary>
	/// orderFee binds to an array of Orderfee, and a missing key leaves it null, so check it before
	/// iterating.
	/// </summary>
	[JsonProperty("orderFee")]
	public Orderfee[] OrderFee { get; set; }

	[JsonProperty("posSide")]
	public string PosSide { get; set; }

	[JsonProperty("px")]
	public string OrderPrice { get; set; }

	[JsonProperty("side")]
	public string Side { get; set; }

	[JsonProperty("status")]
	public string Status { get; set; }

	[JsonProperty("sz")]
	public string Size { get; set; }

	[JsonProperty("tdMode")]
	public string TradeMode { get; set; }

	/// <summary>
	/// MarginCoin is filled from tgtCcy, not from a marginCoin key as in the REST trigger order.
	/// </summary>
	[JsonProperty("tgtCcy")]
	public string MarginCoin { get; set; }

	[JsonProperty("uTime")]
	public long UpdTime { get; set; }

	[JsonProperty("fillPx")]
	public string FillPx { get; set; }

	[JsonProperty("tradeId")]
	public string TradeId { get; set; }

	[JsonProperty("fillSz")]
	public string FillSz { get; set; }

	[JsonProperty("fillTime")]
	public string FillTime { get; set; }

	[JsonProperty("fillFee")]
	public string FillFee { get; set; }

	[JsonProperty("fillFeeCcy")]
	public string FillFeeCcy { get; set; }

	[JsonProperty("execType")]
	public string ExecType { get; set; }

	[JsonProperty("avgPx")]
	public string AvgPx { get; set; }

	[JsonProperty("hM")]
	public string HoldMode { get; set; }
}
