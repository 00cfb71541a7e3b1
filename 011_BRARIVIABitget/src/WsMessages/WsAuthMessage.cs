/*
 * Holds the four credential fields of a websocket login argument, written by Newtonsoft.Json under
 * the JSON names given in the attributes. Nothing here builds the timestamp or the signature;
 * whoever fills the object must set all four fields. Unset fields are still written as JSON null
 * under Newtonsoft's default null handling.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.WsMessages
{
    public class WsAuthMessage
    {
        private string _apiKey;

        private string _passphrase;

        /// <summary>
        /// A string, so whatever timestamp text the caller supplies is sent as is, with no
        /// conversion.
        /// </summary>
        private string _timestamp;

        private string _sign;

        [JsonProperty("apiKey")]
        public string ApiKey
        {
            get
            {
                return _apiKey;
            }
            set
            {
                _apiKey = value;
            }
        }

        [JsonProperty("passphrase")]
        public string Passphrase
        {
            get
            {
                return _passphrase;
            }
            set
            {
                _passphrase = value;
            }
        }

        [JsonProperty("timestamp")]
        public string Timestamp
        {
            get
            {
                return _timestamp;
            }
            set
            {
                _timestamp = value;
            }
        }

        [JsonProperty("sign")]
        public string Sign
        {
            get
            {
                return _sign;
            }
            set
            {
                _sign = value;
            }
        }
    }
}
