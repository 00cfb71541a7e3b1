/*
 * Holds one wallet entry as Newtonsoft.Json deserializes it, mapping each JSON key named in a
 * JsonProperty attribute onto a property. Each amount property reads and writes its own private
 * decimal field with no conversion or check, so the value is kept exactly as the JSON carries it.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Phemex.RestMessages
{
    public class PhemexWallet
    {
        /// <summary>
        /// These fields are reached only through the matching properties below, and each stays 0
        /// when the JSON omits its key.
        /// </summary>
        private decimal _balanceEv;
        /// <summary>
        /// The nanosecond timestamp is kept as a decimal, not an integer type, and is read as a
        /// plain number.
        /// </summary>
        private decimal _lastUpdateTimeNs;
        private decimal _lockedTradingBalanceEv;
        private decimal _lockedWithdrawEv;
        
        /// <summary>
        /// Wallet currency
        /// </summary>
        [JsonProperty("currency")]
        public string Currency { get; set; }
        
        /// <summary>
        /// Account balance
        /// </summary>
        [JsonProperty("balanceEv")]
        public decimal BalanceEv
        {
            get => this._balanceEv;
            set => this._balanceEv = value;
        }
        
        /// <summary>
        /// Locked balance in unfilled order
        /// </summary>
        [JsonProperty("lockedTradingBalanceEv")]
        public decimal LockedTradingBalanceEv
        {
            get => this._lockedTradingBalanceEv;
            set => this._lockedTradingBalanceEv = value;
        }
        
        /// <summary>
        /// Locked in withdraw to be confirm
        /// </summary>
        [JsonProperty("lockedWithdrawEv")]
        public decimal LockedWithdrawEv
        {
            get => this._lockedWithdrawEv;
            set => this._lockedWithdrawEv = value;
        }
        
        /// <summary>
        /// Latest update time
        /// </summary>
        [JsonProperty("lastUpdateTimeNs")]
        public decimal LastUpdateTimeNs
        {
            get => this._lastUpdateTimeNs;
            set => this._lastUpdateTimeNs = value;
        }
    }
}
