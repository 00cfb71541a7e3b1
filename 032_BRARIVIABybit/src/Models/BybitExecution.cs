/*
 * Holds one execution record as Newtonsoft.Json reads it, with each JsonProperty name mapping a
 * snake_case JSON key onto a property. Amounts are nullable decimals, so a missing or null key
 * stays null rather than zero.
 */
namespace BRARIVIA.Bybit.Models;

using System;
using Newtonsoft.Json;

/// <summary>
/// One fill of an own order, from the execution stream.
/// </summary>
public class BybitExecution
{
    [JsonProperty("symbol")]
    public string Symbol { get; set; }

    [JsonProperty("side")]
    public string Side { get; set; }

    [JsonProperty("order_id")]
    public string OrderId { get; set; }

    [JsonProperty("order_link_id")]
    public string OrderLinkId { get; set; }

    [JsonProperty("exec_id")]
    public string ExecId { get; set; }

    [JsonProperty("price")]
    public decimal? Price { get; set; }

    [JsonProperty("order_qty")]
    public decimal? OrderQty { get; set; }

    [JsonProperty("exec_qty")]
    public decimal? ExecQty { get; set; }

    [JsonProperty("exec_fee")]
    public decimal? ExecFee { get; set; }

    [JsonProperty("is_maker")]
    public bool IsMaker { get; set; }

    [JsonProperty("trade_time")]
    public DateTime TradeTime { get; set; }

    /// <summary>
    /// Null amounts print as empty text, so OrderQty 5 with a null Price gives "5@" before the
    /// order id.
    /// </summary>
    public override string ToString() => $"{Symbol} {Side} {OrderQty}@{Price} {OrderId} {ExecId}";
}
