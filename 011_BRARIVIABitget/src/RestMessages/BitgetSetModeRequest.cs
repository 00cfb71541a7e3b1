/*
 * Carries productType and holdMode as plain strings for serialization. The class accepts any text,
 * including null, so any validation falls to the caller.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.RestMessages
{
    public class BitgetSetModeRequest
    {
        private string _productType;
        private string _holdMode;

        [JsonProperty("productType")]
        public string ProductType { get => _productType; set => _productType = value; }

        [JsonProperty("holdMode")]
        public string HoldMode { get => _holdMode; set => _holdMode = value; }
    }
}
