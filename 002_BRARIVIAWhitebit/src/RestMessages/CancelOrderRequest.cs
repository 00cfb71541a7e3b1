/*
 * Builds the body of the cancel call: the constructor sets RequestUrl to a relative path, and
 * Market with OrderId name the order to cancel.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Whitebit.RestMessages
{
	public class CancelOrderRequest : RequestBody
	{
		public CancelOrderRequest()
		{
			RequestUrl = $"order/cancel";
		}

        private string _market;
        private string _orderId;

        [JsonProperty("market")]
        public string Market
        {
            get => _market;
            set => _market = value;
        }

        [JsonProperty("orderId")]
        public string OrderId
        {
            get => _orderId;
            set => _orderId = value;
        }
    }
}
