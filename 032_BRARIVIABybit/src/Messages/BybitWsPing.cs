/*
 * Serializes as {"op":"ping"}; having no state, it is shared as one static Instance instead of
 * being built per send.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bybit.Messages
{
    public class BybitWsPing
    {
        private static readonly BybitWsPing SingleInstance = new BybitWsPing();

        public static BybitWsPing Instance => SingleInstance;

        [JsonProperty("op")]
        public string Operation => "ping";

        public override string ToString()
        {
            return "Ws Message => " + Operation;
        }
    }
}
