/*
 * Referral rebate overview request sent as a GET with weight 1. It carries a type parameter that
 * defaults to 1 and an optional receive window.
 */
using System;
using Newtonsoft.Json;
using BRARIVIA.Binance.Rest.Common;
using System.Runtime.Serialization;

namespace BRARIVIA.Binance.Rest.Commands
{
    /// <summary>
    /// Referral rebate overview for margin and futures, which share one fapi path.
    /// </summary>
    internal class GetRebateOverviewCommand : BaseCommand<GetRebateOverviewResponse>
    {
        public GetRebateOverviewCommand()
            : base(HttpMethods.Get, 1, true)
        {
            // Type is a plain int, so it is always sent, whereas RecvWindow is omitted while null.
            Type = 1;
        }

        [DataMember(Order = 1)]
        [JsonProperty(PropertyName = "type", NullValueHandling = NullValueHandling.Ignore)]
        public int Type { get; set; }

        [DataMember(Order = 2)]
        [JsonProperty(PropertyName = "recvWindow", NullValueHandling = NullValueHandling.Ignore)]
        public int? RecvWindow { get; set; }


        /// <summary>
        /// Margin and futures both return the same path; any other API type throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public override string GetCommand(ApiTypes apiType)
        {
            if (apiType == ApiTypes.Margin || apiType == ApiTypes.Futures)
                return "/fapi/v1/apiReferral/overview";

            throw new ArgumentOutOfRangeException(nameof(apiType), apiType, null);
        }
    }
}
