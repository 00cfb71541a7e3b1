/*
 * Deserializes a plan-order push, which holds the inherited action and arg fields plus a data
 * array of PlanOrder entries.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.WsMessages
{
    public class WsStopOrderResponse : WsSubResponse
    {
        private PlanOrder[] _data;

        [JsonProperty("data")]
        public PlanOrder[] Data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
            }
        }
    }
}
