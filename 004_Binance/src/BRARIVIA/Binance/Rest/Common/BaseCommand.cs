/*
 * Describes REST commands for the exchange API and the response objects they produce. Each command
 * carries its HTTP method, its response type, whether it needs the API key, and a weight.
 * GetParameters turns the command's own serializable properties into a query string.
 * BaseCommand<TResponse> fixes the response type and makes an empty response through
 * CreateResponse. BaseRestResponse holds untyped Data and UserData, and BaseRestResponse<TData>
 * gives a typed view of that same Data. CommandsWeights holds the weight constants that subclasses
 * pass to the constructor.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System.Linq;
using System.Net;
using BRARIVIA.Binance.Common;
using Utils.Common;

namespace BRARIVIA.Binance.Rest.Common
{
    internal abstract class BaseCommand
    {
        #region Fields

        private readonly HttpMethods _httpMethod;
        private readonly Type _responseType;
        private readonly bool _useApiKey;
        private object _userData;
        private int _weight;
        private CommandType _commandType;

        #endregion

        #region Constructors

        protected BaseCommand(HttpMethods httpMethod, Type responseType, bool useApiKey = false, int weight = 1)
        {
            // ResponseType is exposed to callers, so a null type is rejected here rather than
            // failing later.
            if (responseType == null)
            {
                throw new ArgumentNullException(nameof(responseType));
            }

            _responseType = responseType;
            // Weight is stored without checks, so zero or negative values are accepted.
            Weight = weight;
            _useApiKey = useApiKey;
            _httpMethod = httpMethod;
        }

        #endregion

        #region Properties

        /// <summary>
        /// These metadata properties must stay JsonIgnore. GetParameters serializes the command
        /// itself, so any of them left visible would be sent as a request parameter.
        /// </summary>
        [JsonIgnore]
        public HttpMethods HttpMethod => _httpMethod;

        [JsonIgnore]
        public Type ResponseType => _responseType;

        [JsonIgnore]
        public bool UseApiKey => _useApiKey;

        [JsonIgnore]
        public object UserData { get => _userData; set => _userData = value; }

        [JsonIgnore]
        public int Weight
        {
            get => _weight;
            protected set => _weight = value;
        }

        [JsonIgnore]
        public CommandType CommandType
        {
            get => _commandType;
            protected set => _commandType = value;
        }

        #endregion

        #region Public methods

        public abstract BaseRestResponse CreateResponse();

        public abstract string GetCommand(ApiTypes apiType);

        /// <summary>
        /// Builds the query string from the runtime subclass's properties. It uses camelCase names
        /// and drops nulls, so for Symbol "BNBBTC" and Limit 5 it gives
        /// "symbol=BNBBTC&amp;limit=5". Each value is URL-encoded, and a nested object would be
        /// written as indented JSON text.
        /// </summary>
        public string GetParameters()
        {
            var jObject = JObject.FromObject(this, _serializer);

            // A JObject's direct children are always JProperty, so this cast does not fail.
            return jObject.Children().Cast<JProperty>()
                .Select(j => $"{j.Name}={WebUtility.UrlEncode(j.Value.ToString())}")
                .Join("&");
        }

        #endregion

        #region Service data

        /// <summary>
        /// This serializer is shared by every command. Camel case turns a property such as
        /// StartTime into "startTime" unless a JsonProperty name overrides it. Ignoring nulls lets
        /// optional parameters be left out of the query by leaving them null.
        /// </summary>
        private static readonly JsonSerializer _serializer = new JsonSerializer
        {
            Formatting = Formatting.Indented,
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            NullValueHandling = NullValueHandling.Ignore,
            FloatParseHandling = FloatParseHandling.Decimal,
        };

        internal static class CommandsWeights
        {
            public const int Default = 1;

            #region General endpoints

            public const int TestConnectivity = Default;
            public const int CheckServerTime = Default;
            public const int ExchangeInformation = Default;

            #endregion

            #region Market data endpoints

            public const int RecentTradesList = Default;
            public const int OldTradeLookup = 5;
            public const int CompressedAggregateTradesList = Default;
            public const int KlineCandlestickData = Default;
            public const int SymbolPriceTicker = Default;
            public const int SymbolOrderBookTicker = Default;
            /// <summary>
            /// Maps the order-book depth limit to its weight. Limits up to 100 cost 1, 500 costs 5
            /// and 1000 costs 10. Any other enum value throws ArgumentOutOfRangeException.
            /// </summary>
            public static int MarketDataEndpoints(MarketDepthLimits limit)
            {
                switch (limit)
                {
                    case MarketDepthLimits.Limit5:
                    case MarketDepthLimits.Limit10:
                    case MarketDepthLimits.Limit20:
                    case MarketDepthLimits.Limit50:
                    case MarketDepthLimits.Limit100:
                        return 1;
                    case MarketDepthLimits.Limit500:
                        return 5;
                    case MarketDepthLimits.Limit1000:
                        return 10;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(limit), limit, null);
                }
            }

            #endregion

            #region Order endpoints

            public const int NewOrder = Default;
            public const int TestNewOrder = Default;
            public const int QueryOrder = Default;
            public const int CancelOrder = Default;
            public const int AllOrders = 5;
            public const int CurrentOpenOrders = 40;
            public const int AccountInformation = 5;
            public const int AccountTradeList = 5;

            #endregion

            #region User data stream endpoints

            public const int StartUserDataStream = Default;
            public const int KeepAliveUserDataStream = Default;
            public const int CloseUserDataStream = Default;

            #endregion

            #region Depth

            public const int GetDepthSnapshot = 10;

            #endregion
        }

        #endregion
    }

    /// <summary>
    /// The parameter order differs from the base constructor: weight comes before useApiKey here.
    /// TResponse needs a parameterless constructor, and each CreateResponse call returns a new
    /// empty instance.
    /// </summary>
    internal abstract class BaseCommand<TResponse> : BaseCommand where TResponse : BaseRestResponse, new()
    {
        protected BaseCommand(HttpMethods httpMethod = HttpMethods.Get, int weight = 1, bool useApiKey = false) : base(httpMethod, typeof(TResponse), useApiKey, weight) { }

        public override BaseRestResponse CreateResponse()
        {
            return new TResponse();
        }
    }

    internal abstract class BaseRestResponse : Binance.SystemMessages.BaseResponse
    {
        #region Fields

        private readonly Type _responseType;
        private object _data;
        private object _userData;

        #endregion

        #region Constructors

        /// <summary>
        /// When responseType is left null, DataType is null as well.
        /// </summary>
        protected BaseRestResponse(Binance.SystemMessages.MessageChannelTypes channelType,
            Type responseType = null) : base(channelType)
        {
            _responseType = responseType;
        }
        
        #endregion

        #region Properties

        [JsonIgnore]
        public Type DataType => _responseType;

        public object Data { get => _data; set => _data = value; }

        public object UserData { get => _userData; set => _userData = value; }

        #endregion
    }

    internal abstract class BaseRestResponse<TData> : BaseRestResponse where TData : class, new()
    {
        protected BaseRestResponse(Binance.SystemMessages.MessageChannelTypes channelType) : base(channelType, typeof(TData)) { }

        #region Properties

        /// <summary>
        /// Reads and writes the base Data through a cast. A null there gives null, and an object of
        /// another type throws InvalidCastException.
        /// </summary>
        public TData Data { get => (TData)base.Data; set => base.Data = value; }

        #endregion
    }
}
