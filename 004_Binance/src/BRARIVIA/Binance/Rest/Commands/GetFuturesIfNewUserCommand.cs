/*
 * Futures referral check for whether the user is new under a broker, sent as a GET with weight 1
 * and the third base flag true. DataMember orders the parameters brokerId, type, then recvWindow.
 */
using System;
using Newtonsoft.Json;
using BRARIVIA.Binance.Rest.Common;
using System.Runtime.Serialization;

namespace BRARIVIA.Binance.Rest.Commands
{
    internal class GetFuturesIfNewUserCommand : BaseCommand<GetFuturesIfNewUserResponse>
    {
        public GetFuturesIfNewUserCommand()
            : base(HttpMethods.Get, 1, true)
        {
            // Type defaults to 1. Being a non-nullable int, it is always serialized, while
            // BrokerId and RecvWindow are dropped when null.
            Type = 1;
        }

        [DataMember(Order = 1)]
        [JsonProperty(PropertyName = "brokerId", NullValueHandling = NullValueHandling.Ignore)]
        public string BrokerId { get; set; }


        [DataMember(Order = 2)]
        [JsonProperty(PropertyName = "type", NullValueHandling = NullValueHandling.Ignore)]
        public int Type { get; set; }

        [DataMember(Order = 3)]
        [JsonProperty(PropertyName = "recvWindow", NullValueHandling = NullValueHandling.Ignore)]
        public int? RecvWindow { get; set; }



        /// <summary>
        /// Only futures maps to a path; any other API type throws.
        /// </summary>
        public override string GetCommand(ApiTypes apiType)
        {
            if (apiType == ApiTypes.Futures)
                return "/fapi/v1/apiReferral/ifNewUser";

            throw new ArgumentOutOfRangeException(nameof(apiType), apiType, null);
        }
    }
}
