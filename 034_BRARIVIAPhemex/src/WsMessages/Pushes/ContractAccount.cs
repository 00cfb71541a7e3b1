using Newtonsoft.Json;

namespace BRARIVIA.Phemex.WsMessages.Pushes
{
    /// <summary>
    /// Maps a contract account balance push; Newtonsoft.Json fills each property from the JSON key
    /// named in its attribute.
    /// </summary>
    public class ContractAccount
    {
		/// <summary>
		/// Kept as a long integer as sent.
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
