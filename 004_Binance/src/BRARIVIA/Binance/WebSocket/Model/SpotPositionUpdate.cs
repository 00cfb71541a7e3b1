namespace BRARIVIA.Binance.WebSocket.Model;

using Communication;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Utils.Common.Serialization;

// Spot
//                   {
//                   "e": "outboundAccountPosition", //Event type
//                   "E": 1564034571105,             //Event Time
//                   "u": 1564034571073,             //Time of last account update
//                   "B": [                          //Balances Array
//                       {
//                       "a": "ETH",                 //Asset
//                       "f": "10000.000000",        //Free
//                       "l": "0.000000"             //Locked
//                       }
//                   ]
//                   }

internal class SpotPositionUpdate : BaseUserData
{
    #region Properties

    /// <summary>Time of last account update</summary>
    [JsonProperty(PropertyName = "u", NullValueHandling = NullValueHandling.Ignore)]
    [JsonConverter(typeof(EpochTimeConverter))]
    [DataMember(Order = 3)]
    public DateTime LastAccountUpdate { get; set; }

    /// <summary>
    ///     Balances list
    /// </summary>
    [JsonProperty(PropertyName = "B")]
    [DataMember(Order = 4)]
    public List<SpotBalanceData> Balances { get; set; }
    #endregion
}
