/*
 * Holds two string filters, productType and marginCoin, for a positions request. Both start null
 * and are serialized under the camelCase keys given in the attributes.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.RestMessages
{
    public class BitgetPositionsRequest
    {
        private string _productType;
        private string _marginCoin;

        [JsonProperty("productType")]
        public string ProductType { get => _productType; set => _productType = value; }
        [JsonProperty("marginCoin")]
        public string MarginCoin { get => _marginCoin; set => _marginCoin = value; }
    }
}
