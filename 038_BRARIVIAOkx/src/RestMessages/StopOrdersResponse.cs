/*
 * Extends the code-and-message response with stop orders from data, reusing the push-message
 * stop-order type.
 */
using Newtonsoft.Json;
using BRARIVIA.Okx.WsMessages.Pushes;

namespace BRARIVIA.Okx.RestMessages
{
    public class StopOrdersResponse : RestResponse
    {
        #region Public Properties

        [JsonProperty("data")]
        public OkxStopOrder[] Orders { get; set; }

        #endregion
    }
}
