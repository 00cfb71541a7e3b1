/*
 * Maps one JSON withdrawal record onto typed properties for Json.NET. Every attribute sets
 * NullValueHandling.Ignore, so null fields are skipped and value types keep their defaults:
 * Guid.Empty, 0, false or DateTime.MinValue.
 */
using Newtonsoft.Json;
using System;

namespace BRARIVIA.Bittrex.Rest.V1_1.Model
{
    internal class WithdrawalHistoryResult
    {
        /// <summary>
        /// PaymentUuid is a Guid, not a string as in the order models, so Json.NET must parse the
        /// text as a GUID or the read fails.
        /// </summary>
        [JsonProperty(PropertyName = "PaymentUuid", NullValueHandling = NullValueHandling.Ignore)]
        public Guid PaymentUuid { get; set; }
        [JsonProperty(PropertyName = "Currency", NullValueHandling = NullValueHandling.Ignore)]
        public string Currency { get; set; }
        [JsonProperty(PropertyName = "Amount", NullValueHandling = NullValueHandling.Ignore)]
        public decimal Amount { get; set; }
        [JsonProperty(PropertyName = "Address", NullValueHandling = NullValueHandling.Ignore)]
        public string Address { get; set; }
        [JsonProperty(PropertyName = "Opened", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime Opened { get; set; }
        [JsonProperty(PropertyName = "Authorized", NullValueHandling = NullValueHandling.Ignore)]
        public bool Authorized { get; set; }
        [JsonProperty(PropertyName = "PendingPayment", NullValueHandling = NullValueHandling.Ignore)]
        public bool PendingPayment { get; set; }
        /// <summary>
        /// TxCost and Amount are separate decimals, and nothing here subtracts the cost from the
        /// amount.
        /// </summary>
        [JsonProperty(PropertyName = "TxCost", NullValueHandling = NullValueHandling.Ignore)]
        public decimal TxCost { get; set; }
        [JsonProperty(PropertyName = "TxId", NullValueHandling = NullValueHandling.Ignore)]
        public string TxId { get; set; }
        [JsonProperty(PropertyName = "Canceled", NullValueHandling = NullValueHandling.Ignore)]
        public bool Canceled { get; set; }
        [JsonProperty(PropertyName = "InvalidAddress", NullValueHandling = NullValueHandling.Ignore)]
        public bool InvalidAddress { get; set; }
    }
}
