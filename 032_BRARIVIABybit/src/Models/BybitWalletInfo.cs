/*
 * Maps a per-coin balance record from JSON by the keys in its attributes. The two balances are
 * nullable decimals, so an absent or null key stays null instead of becoming zero. A missing
 * user_id becomes 0 and a missing coin stays null.
 */
using Newtonsoft.Json;


namespace BRARIVIA.Bybit.Models
{

	public class BybitWalletInfo
	{
		[JsonProperty("user_id")]
		public long UserId
		{
			get
			{
				return this._userId;
			}
			set
			{
				this._userId = value;
			}
		}

		[JsonProperty("coin")]
		public string Coin
		{
			get
			{
				return this._coin;
			}
			set
			{
				this._coin = value;
			}
		}

		[JsonProperty("wallet_balance")]
		public decimal? WalletBalance
		{
			get
			{
				return this._walletBalance;
			}
			set
			{
				this._walletBalance = value;
			}
		}

		[JsonProperty("available_balance")]
		public decimal? AvailableBalance
		{
			get
			{
				return this._availableBalance;
			}
			set
			{
				this._availableBalance = value;
			}
		}

		private long _userId;
		private string _coin;
		private decimal? _walletBalance;
		private decimal? _availableBalance;
	}
}
