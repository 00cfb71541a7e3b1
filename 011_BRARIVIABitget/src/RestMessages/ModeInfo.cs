/*
 * Maps a symbol and margin coin together with a dualSidePosition flag read from JSON.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.RestMessages
{
	public class ModeInfo
	{
		private string _symbol;
		private string _marginCoin;
		/// <summary>
		/// A non-nullable bool reads false when the JSON omits dualSidePosition, so a missing flag
		/// and an explicit false look the same.
		/// </summary>
		private bool _dualSidePosition;

		[JsonProperty(PropertyName = "symbol")]
		public string Symbol { get => _symbol; set => _symbol = value; }

		[JsonProperty(PropertyName = "marginCoin")]
		public string MarginCoin { get => _marginCoin; set => _marginCoin = value; }

		[JsonProperty(PropertyName = "dualSidePosition")]
		public bool DualSidePosition { get => _dualSidePosition; set => _dualSidePosition = value; }
	}
}
