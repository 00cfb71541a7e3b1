/*
 * Holds one JSON object as five string properties, each tied to a JSON key by its JsonProperty
 * attribute, so Newtonsoft.Json can fill it when deserializing and write it back under the same
 * keys. No value is parsed or checked, so numbers and the timestamp stay as text.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Okx.WsMessages.Pushes
{
    public class OiData
    {
        private string instType;

        private string instId;

        private string oi;

        private string oiCcy;

        private string time;

        [JsonProperty("instType")]
        public string InstType
        {
            get
            {
                return instType;
            }
            set
            {
                instType = value;
            }
        }

        [JsonProperty("instId")]
        public string InstId
        {
            get
            {
                return instId;
            }
            set
            {
                instId = value;
            }
        }

        [JsonProperty("oi")]
        public string Oi
        {
            get
            {
                return oi;
            }
            set
            {
                oi = value;
            }
        }

        [JsonProperty("oiCcy")]
        public string OiCcy
        {
            get
            {
                return oiCcy;
            }
            set
            {
                oiCcy = value;
            }
        }

        /// <summary>
        /// The JSON key is ts, not time: renaming the C# property keeps the binding, but editing
        /// the attribute string breaks it.
        /// </summary>
        [JsonProperty("ts")]
        public string Time
        {
            get
            {
                return time;
            }
            set
            {
                time = value;
            }
        }
    }
}
