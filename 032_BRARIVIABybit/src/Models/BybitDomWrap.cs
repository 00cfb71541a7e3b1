/*
 * Matches a JSON object whose order_book array holds the book's levels.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bybit.Models
{
    public class BybitDomWrap
    {
        [JsonProperty("order_book")]
        public BybitDomLevel[] Levels { get; set; }
    }
}
