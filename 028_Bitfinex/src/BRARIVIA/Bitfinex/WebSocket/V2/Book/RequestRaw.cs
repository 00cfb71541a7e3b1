/*
 * Builds the order book subscription request, which is serialized to JSON under the symbol, prec,
 * freq and len keys, with any null value left out. Precision, frequency and length pass every
 * assignment through BitfinexExtensions.EnsureAllowed, together with a per-instance list of
 * accepted values. The constructor sets all three defaults through those same setters.
 */
using Newtonsoft.Json;
using BRARIVIA.Bitfinex.SystemMessages;
using BRARIVIA.Bitfinex.WebSocket.Common.Raw;

namespace BRARIVIA.Bitfinex.WebSocket.V2.Book
{
    internal class RequestRaw : BaseRequestRaw
    {
        /// <summary>
        /// The second base argument uses the same lookup key as the book Channel's ChannelName.
        /// </summary>
        public RequestRaw() :
            base(
                ResourceStrings.LookupString(106668512),
                ResourceStrings.LookupString(106668495))
        {
            // Each default uses a lookup key that also appears in the matching allowed list: the
            // first precision, the first frequency and the second length.
            Precision = ResourceStrings.LookupString(106669063);
            Frequency = ResourceStrings.LookupString(106669155);
            Length = ResourceStrings.LookupString(106669144);
        }

        #region [ WebSocket Request Fields ]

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
            set { _precision = BitfinexExtensions.EnsureAllowed(value, ResourceStrings.LookupString(106669134), _allowedPrecisions); }
        }

        private string _frequency;

        [JsonProperty(PropertyName = "freq", NullValueHandling = NullValueHandling.Ignore)]
        public string Frequency
        {
            get { return _frequency; }
            set { _frequency = BitfinexExtensions.EnsureAllowed(value, ResourceStrings.LookupString(106669246), _allowedFrequencies); }
        }

        private string _length;

        [JsonProperty(PropertyName = "len", NullValueHandling = NullValueHandling.Ignore)]
        public string Length
        {
            get { return _length; }
            set { _length = BitfinexExtensions.EnsureAllowed(value, ResourceStrings.LookupString(106669230), _allowedLength); }
        }

        #endregion [ WebSocket Request Fields ]

        #region [ Allowed ]

        /// <summary>
        /// C# runs these field initializers before the constructor body, so the lists already exist
        /// when the constructor sends the defaults through the setters. Filling them later in the
        /// constructor would hand EnsureAllowed a null list.
        /// </summary>
        private readonly string[] _allowedPrecisions = new[] { ResourceStrings.LookupString(106669063), ResourceStrings.LookupString(106669070), ResourceStrings.LookupString(106669173), ResourceStrings.LookupString(106669180) };

        private readonly string[] _allowedFrequencies = new[] { ResourceStrings.LookupString(106669155), ResourceStrings.LookupString(106669162) };

        private readonly string[] _allowedLength = new[] { ResourceStrings.LookupString(106669137), ResourceStrings.LookupString(106669144) };

        #endregion [ Allowed ]
    }
}
