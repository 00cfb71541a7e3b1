/*
 * Maps one coin's balance entry from JSON. The coin id is numeric, while the amounts and update
 * time are kept as the strings the reply carries.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.RestMessages
{
	public class CoinBalance
	{
		/// <summary>
		/// As a non-nullable int, CoinId reads 0 when the JSON omits coinId, so a real zero cannot
		/// be told apart from a missing value.
		/// </summary>
		private int _coinId;
		private string _coinName;
		private string _available;
		private string _frozen;
		private string _lock;
		private string _uTime;

		[JsonProperty("coinId")]
		public int CoinId { get => _coinId; set => _coinId = value; }

		[JsonProperty("coinName")]
		public string CoinName { get => _coinName; set => _coinName = value; }

		[JsonProperty("available")]
		public string Available { get => _available; set => _available = value; }

		[JsonProperty("frozen")]
		public string Frozen { get => _frozen; set => _frozen = value; }

		[JsonProperty("lock")]
		public string Lock { get => _lock; set => _lock = value; }

		[JsonProperty("uTime")]
		public string UTime { get => _uTime; set => _uTime = value; }
	}
}
