/*
 * Carries one account snapshot from a WebSocket push, filled by Newtonsoft.Json through the
 * JsonProperty keys. Amounts come in two forms: the Ev fields as long integers and the Rv fields
 * as strings left unparsed.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Phemex.WsMessages.Pushes
{
    public class AccountP
    {
        /// <summary>
        /// Nothing here ties this value to its string counterpart AccountBalanceRv.
        /// </summary>
        [JsonProperty("accountBalanceEv")]
        public long AccountBalanceEv { get; set; }

        [JsonProperty("totalUsedBalanceEv")]
        public long TotalUsedBalanceEv { get; set; }

        [JsonProperty("accountBalanceRv")]
        public string AccountBalanceRv { get; set; }
        
        /// <summary>
        /// account id
        /// </summary>
        [JsonProperty("accountID")]
        public long AccountID { get; set; }
        
        /// <summary>
        /// Bonus balance is mapped only in its string form, with no Ev counterpart.
        /// </summary>
        [JsonProperty("bonusBalanceRv")]
        public string BonusBalanceRv { get; set; }
        
        [JsonProperty("currency")]
        public string Currency { get; set; }
        
        [JsonProperty("totalUsedBalanceRv")]
        public string TotalUsedBalanceRv { get; set; }
        
        /// <summary>
        /// user id
        /// </summary>
        [JsonProperty("userID")]
        public int UserID { get; set; }
    }
    
}
