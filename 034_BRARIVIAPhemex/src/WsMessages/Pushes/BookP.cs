/*
 * Same ask and bid layout as Book, but every value stays a string.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Phemex.WsMessages.Pushes;

public class BookP
{
  [JsonProperty("asks")]
  public string[][] Asks { get; set; }

  [JsonProperty("bids")]
  public string[][] Bids { get; set; }
}
