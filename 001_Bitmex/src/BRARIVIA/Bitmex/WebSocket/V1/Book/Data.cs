using Newtonsoft.Json;

namespace BRARIVIA.Bitmex.WebSocket.V1.Book;

/// <summary>
/// Row of the order book table: one price level, known by its id.
/// </summary>
internal class Data
{
	[JsonProperty("symbol", NullValueHandling = NullValueHandling.Ignore)]
	public string Symbol { get; set; }

	[JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
	public long Id { get; set; }

	[JsonProperty("side", NullValueHandling = NullValueHandling.Ignore)]
	public string Side { get; set; }

	[JsonProperty("size", NullValueHandling = NullValueHandling.Ignore)]
	public decimal Size { get; set; }

	[JsonProperty("price", NullValueHandling = NullValueHandling.Ignore)]
	public decimal Price { get; set; }
}
