using Newtonsoft.Json;

namespace BRARIVIA.Phemex.WsMessages.Pushes
{
    /// <summary>
    /// Represents a spot wallet containing balance and fee rate information in Web Sockets.
    /// </summary>
    public class WsSpotWallet
    {

        /// <summary>
        /// Gets or sets the balance in Ev, non-executed orders are deducted (see scale for currency in <see cref="CurrencyConfiguration"/>)
        /// </summary>
        [JsonProperty("balanceEv")]
        public long BalanceEv { get; set; }

        /// <summary>
        /// Gets or sets the currency for this wallet.
        /// </summary>
        [JsonProperty("currency")]
        public string Currency { get; set; }

        /// <summary>
        ///  Gets or sets the last update time in nanoseconds.
        /// </summary>
        [JsonProperty("lastUpdateTimeNs")]
        public long LastUpdateTimeNs { get; set; }

        /// <summary>
        /// Gets or sets the locked amount for trading.
        /// </summary>
        [JsonProperty("lockedTradingBalanceEv")]
        public long LockedTradingBalanceEv { get; set; }

        /// <summary>
        /// Gets or sets the locked amount for withdrawal.
        /// </summary>
        [JsonProperty("lockedWithdrawEv")]
        public long LockedWithdrawEv { get; set; }

        /// <summary>
        /// Gets or sets the maker fee rate.
        /// </summary>
        [JsonProperty("maker_fee_rate_er")]
        public decimal MakerFeeRate { get; set; }

        /// <summary>
        /// Gets or sets the account balance vs the initial account balance
        /// </summary>
        [JsonProperty("set_flag")]
        public int SetFlag { get; set; }

        /// <summary>
        /// Gets or sets the taker fee rate.
        /// </summary>
        [JsonProperty("taker_fee_rate_er")]
        public decimal TakerFeeRate { get; set; }

        /// <summary>
        ///  Gets or sets the user ID.
        /// </summary>
        [JsonProperty("userID")]
        public int UserID { get; set; }
    }
}
