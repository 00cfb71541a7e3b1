/*
 * Receives the server's reply to a book subscription, using the same JSON keys as RequestRaw. Its
 * setters are plain, so values are stored exactly as received and never checked against allowed
 * lists.
 */
using Newtonsoft.Json;
using BRARIVIA.Bitfinex.WebSocket.Common.Raw;

namespace BRARIVIA.Bitfinex.WebSocket.V2.Book
{
    internal class ResponseRaw : BaseResponseRaw
    {
        public ResponseRaw() : base(SystemMessages.MessageChannelTypes.BookResponse)
        {
        }

        #region [ WebSocket Response Fields ]

        private string _symbol;

        [JsonProperty(PropertyName = "symbol", NullValueHandling = NullValueHandling.Ignore)]
        public string Symbol
        {
            get { return _symbol; }
            set { _symbol = value; }
        }

        private string _precision;

        [JsonProperty(PropertyName = "prec", NullValueHandling = NullValueHandling.Ignore)]
        public string Precision
        {
            get { return _precision; }
            set { _precision = value; }
        }

        private string _frequency;

        [JsonProperty(PropertyName = "freq", NullValueHandling = NullValueHandling.Ignore)]
        public string Frequency
        {
            get { return _frequency; }
            set { _frequency = value; }
        }

        private string _length;

        [JsonProperty(PropertyName = "len", NullValueHandling = NullValueHandling.Ignore)]
        public string Length
        {
            get { return _length; }
            set { _length = value; }
        }

        /// <summary>
        /// Exposes Symbol as the base class's SymbolCode. JsonIgnore keeps it from being written or
        /// read as a separate JSON key, so it always reflects the symbol field.
        /// </summary>
        [JsonIgnore]
        public override string SymbolCode => Symbol;

        #endregion [ WebSocket Response Fields ]
    }
}
