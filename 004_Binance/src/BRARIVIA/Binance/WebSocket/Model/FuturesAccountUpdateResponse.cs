/*
 * Models a futures account-update event in two layers. FuturesAccountUpdateResponse takes the
 * event header keys and the nested "a" object, which Newtonsoft reads into FuturesAccountUpdate.
 * That class splits it into the "B" list of WsFuturesAssetData and the "P" list of
 * WsFuturesPositionData. Each setter only stores into its backing field, and the constructor sets
 * ChannelType before deserialization starts.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using BRARIVIA.Binance.WebSocket.Common;
using Utils.Common.Serialization;

namespace BRARIVIA.Binance.WebSocket.Model
{
    /// <summary>
    /// Real-time response to an account balance update of a user's account.
    /// </summary>
    internal class FuturesAccountUpdateResponse : WebSocketResponse<FuturesAccountUpdate>
    {
        public FuturesAccountUpdateResponse() => ChannelType = SystemMessages.MessageChannelTypes.FuturesAccountUpdate;

        private string _eventType;
        private DateTime _eventTime;
        private DateTime _timeStamp;
        private FuturesAccountUpdate _accountData;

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

        /// <summary>
        /// DateTime is a value type, so a missing or null "T" leaves TimeStamp at DateTime.MinValue
        /// rather than null, and the same holds for "E" and EventTime.
        /// </summary>
        [DataMember(Order = 3)]
        [JsonProperty(PropertyName = "T", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(EpochTimeConverter))]
        public DateTime TimeStamp 
        {
            get { return _timeStamp; } 
            set { _timeStamp = value; }
        }

        [DataMember(Order = 4)]
        [JsonProperty(PropertyName = "a", NullValueHandling = NullValueHandling.Ignore)]
        public FuturesAccountUpdate AccountData 
        {
            get { return _accountData; } 
            set { _accountData = value; }
        }
    }

    /// <summary>
    /// Inner payload of the "a" key; it has no constructor logic, and both lists stay null unless
    /// their keys are present.
    /// </summary>
    internal class FuturesAccountUpdate
    {
        /// <summary>
        /// Newtonsoft fills IEnumerable&lt;T&gt; members with a List&lt;T&gt;, so the data is read
        /// into memory once and can be enumerated more than once.
        /// </summary>
        private IEnumerable<WsFuturesAssetData> _assets;
        private IEnumerable<WsFuturesPositionData> _positions;

        /// <summary>
        /// Balances
        /// </summary>
        [DataMember(Order = 1)]
        [JsonProperty(PropertyName = "B", NullValueHandling = NullValueHandling.Ignore)]
        public IEnumerable<WsFuturesAssetData> Assets 
        {
            get { return _assets; } 
            set { _assets = value; }
        }

        /// <summary>
        /// Positions
        /// </summary>
        [DataMember(Order = 2)]
        [JsonProperty(PropertyName = "P", NullValueHandling = NullValueHandling.Ignore)]
        public IEnumerable<WsFuturesPositionData> Positions 
        {
            get { return _positions; } 
            set { _positions = value; }
        }
    }
}
