/*
 * Models a futures margin-call event. The constructor sets ChannelType, then Newtonsoft fills the
 * header keys, the "cw" cross wallet balance and the "p" list of WsFuturesPositionData, each
 * stored unchanged in its backing field.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using BRARIVIA.Binance.WebSocket.Common;
using Utils.Common.Serialization;

namespace BRARIVIA.Binance.WebSocket.Model
{
    internal class FuturesMarginCallResponse : WebSocketResponse
    {
        public FuturesMarginCallResponse() => ChannelType = SystemMessages.MessageChannelTypes.FuturesMarginCall;

        private string _eventType;
        private DateTime _eventTime;
        /// <summary>
        /// Nullable so that a missing or null "cw" stays null and can be told apart from a real
        /// balance of 0.
        /// </summary>
        private decimal? _crossWalletBalance;
        private IEnumerable<WsFuturesPositionData> _positions;

        [DataMember(Order = 1)]
        [JsonProperty(PropertyName = "e", NullValueHandling = NullValueHandling.Ignore)]
        public string EventType 
        {
            get { return _eventType; } 
            set { _eventType = value; }
        }

        [DataMember(Order = 2)]
        [JsonProperty(PropertyName = "E", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(EpochTimeConverter))]
        public DateTime EventTime 
        {
            get { return _eventTime; } 
            set { _eventTime = value; }
        }

        [DataMember(Order = 3)]
        [JsonProperty(PropertyName = "cw", NullValueHandling = NullValueHandling.Ignore)]
        public decimal? CrossWalletBalance 
        {
            get { return _crossWalletBalance; } 
            set { _crossWalletBalance = value; }
        }

        /// <summary>
        /// Lower-case "p" here, while the account update uses upper-case "P" for its position list;
        /// a missing key leaves Positions null.
        /// </summary>
        [DataMember(Order = 4)]
        [JsonProperty(PropertyName = "p", NullValueHandling = NullValueHandling.Ignore)]
        public IEnumerable<WsFuturesPositionData> Positions 
        {
            get { return _positions; } 
            set { _positions = value; }
        }
    }
}
