/*
 * Newtonsoft.Json maps a JSON object onto this class by the JsonProperty names; fields absent from
 * the JSON stay null for strings and 0 for longs.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Phemex.WsMessages.Pushes
{
    public class ContractAccount
    {
        /// <summary>
        /// The six Rv amounts stay strings, so callers must parse them before doing arithmetic.
        /// </summary>
        [JsonProperty("balanceRv")]
        public string BalanceRv { get; set; }

        [JsonProperty("cumRealisedPnlRv")]
        public string CumRealisedPnlRv { get; set; }

        [JsonProperty("cumTransactFeeRv")]
        public string CumTransactFeeRv { get; set; }

        [JsonProperty("cumFundingFeeRv")]
        public string CumFundingFeeRv { get; set; }

        [JsonProperty("lockedTradingBalanceRv")]
        public string LockedTradingBalanceRv { get; set; }

        [JsonProperty("lockedWithdrawalBalanceRv")]
        public string LockedWithdrawalBalanceRv { get; set; }

		/// <summary>
		/// Ev amounts and both IDs deserialize into 64-bit longs.
		/// </summary>
		[JsonProperty("accountBalanceEv")]
		public long AccountBalanceEv { get; set; }

		[JsonProperty("accountID")]
		public long AccountID { get; set; }

		[JsonProperty("bonusBalanceEv")]
		public long BonusBalanceEv { get; set; }

		[JsonProperty("currency")]
		public string Currency { get; set; }

		[JsonProperty("totalUsedBalanceEv")]
		public long TotalUsedBalanceEv { get; set; }

		[JsonProperty("userID")]
		public long UserID { get; set; }
    }
}
