namespace BRARIVIA.Binance.WebSocket.Model
{
	using Newtonsoft.Json;
	using System.Runtime.Serialization;

	/// <summary>
	/// Trade pair configuration
	/// </summary>
	internal class FuturesTradePairConfiguration
	{
		/// <summary>
		/// Symbol
		/// </summary>
		[DataMember(Order = 1)]
		[JsonProperty(PropertyName = "s", NullValueHandling = NullValueHandling.Ignore)]
		public string Symbol { get; set; }

		/// <summary>
		/// User's configured leverage for given symbol
		/// </summary>
		[DataMember(Order = 2)]
		[JsonProperty(PropertyName = "l", NullValueHandling = NullValueHandling.Ignore)]
		public int Leverage { get; set; }
	}
}
