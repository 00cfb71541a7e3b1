/*
 * Futures position risk request with an optional symbol filter. Its response carries
 * FuturesPositionData entries on the FuturesPosition message channel.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using BRARIVIA.Binance.Rest.Common;

namespace BRARIVIA.Binance.Rest.Commands
{
    internal class GetFuturesPositionInfo : BaseCommand<GetFuturesPositionInfoResponse>
    {
        /// <summary>
        /// Left null, the symbol is not serialized, so the request goes out without a symbol
        /// filter.
        /// </summary>
        [DataMember(Order = 1)]
        [JsonProperty(PropertyName = "symbol", NullValueHandling = NullValueHandling.Ignore)]
        public string Symbol { get; set; }

        public override string GetCommand(ApiTypes apiType)
        {
            if (apiType == ApiTypes.Futures)
                return "/fapi/v2/positionRisk";

            throw new ArgumentOutOfRangeException(nameof(apiType), apiType, null);
        }
    }

    internal class GetFuturesPositionInfoResponse : BaseRestResponse
    {
        public GetFuturesPositionInfoResponse() : base(SystemMessages.MessageChannelTypes.FuturesPosition, typeof(FuturesPositionData[])) { }

        /// <summary>
        /// Typed view over base.Data, which the constructor declares as FuturesPositionData[], so
        /// the cast matches the deserialized value.
        /// </summary>
        public FuturesPositionData[] Data
        {
            set => base.Data = value;
            get => (FuturesPositionData[])base.Data;
        }
    }
}
