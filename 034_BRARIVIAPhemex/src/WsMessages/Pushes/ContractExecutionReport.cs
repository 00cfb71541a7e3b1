using Newtonsoft.Json;

namespace BRARIVIA.Phemex.WsMessages.Pushes
{
    /// <summary>
    /// An execution of a contract order as the account's stream reports it: a fill, a cancel, an
    /// amend or a funding entry, told apart by <see cref="ExecStatus"/> and <see cref="ExecType"/>.
    /// </summary>
    public class ContractExecutionReport
    {
        [JsonProperty("symbol")] public string Symbol { get; set; }
        [JsonProperty("currency")] public string Currency { get; set; }
        [JsonProperty("side")] public string Side { get; set; }
        [JsonProperty("posSide")] public string PosSide { get; set; }
        [JsonProperty("orderID")] public string OrderId { get; set; }
        [JsonProperty("execID")] public string ExecId { get; set; }
        [JsonProperty("execStatus")] public string ExecStatus { get; set; }
        [JsonProperty("execType")] public string ExecType { get; set; }
        [JsonProperty("ordStatus")] public string Stat { get; set; }
        [JsonProperty("execPriceEp")] public decimal ExecPriceEp { get; set; }
        [JsonProperty("execQty")] public decimal ExecQty { get; set; }
        [JsonProperty("cumFeeRv")] public decimal CumFeeRv { get; set; }
        [JsonProperty("currOrderSeqNum")] public long CurrOrderSeqNum { get; set; }
        [JsonProperty("transactTimeNs")] public long TransactTimeNs { get; set; }
    }
}
