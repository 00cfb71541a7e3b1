/*
 * Holds one futures account-configuration event read by Newtonsoft.Json. The constructor sets the
 * inherited ChannelType first. The deserializer then calls each property setter, which stores the
 * value in a private backing field with no checks or conversion beyond any attached converter.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using BRARIVIA.Binance.WebSocket.Common;
using Utils.Common.Serialization;

namespace BRARIVIA.Binance.WebSocket.Model
{
    /// <summary>
    /// Streamed futures event in which the "ac" object is read as FuturesTradePairConfiguration
    /// and the "ai" object as FuturesAccountConfiguration. Any property whose key is missing or
    /// null keeps its default value.
    /// </summary>
    internal class FuturesAccountConfigurationUpdateResponse : WebSocketResponse
    {
        /// <summary>
        /// Newtonsoft builds the object through this constructor before reading any keys, so
        /// ChannelType is already set when the properties are filled and does not depend on the
        /// message content.
        /// </summary>
        public FuturesAccountConfigurationUpdateResponse() => ChannelType = SystemMessages.MessageChannelTypes.FuturesAccountConfigurationUpdate;

        private string _eventType;
        private DateTime _eventTime;
        private DateTime _timeStamp;
        private FuturesTradePairConfiguration _tradePair;
        private FuturesAccountConfiguration _accountConfiguration;

        [DataMember(Order = 1)]
        [JsonProperty(PropertyName = "e", NullValueHandling = NullValueHandling.Ignore)]
        public string EventType 
        {
            get { return _eventType; } 
            set { _eventType = value; }
        }

        /// <summary>
        /// The keys "e" and "E" differ only in case, but Newtonsoft tries an exact name match
        /// before a case-insensitive one, so each lands in its own property.
        /// </summary>
        [DataMember(Order = 2)]
        [JsonProperty(PropertyName = "E", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(EpochTimeConverter))]
        public DateTime EventTime 
        {
            get { return _eventTime; } 
            set { _eventTime = value; }
        }

        [DataMember(Order = 3)]
        [JsonProperty(PropertyName = "T", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(EpochTimeConverter))]
        public DateTime TimeStamp 
        {
            get { return _timeStamp; } 
            set { _timeStamp = value; }
        }

        /// <summary>
        /// When "ac" or "ai" is missing or null, the matching property stays null, so readers must
        /// check each one before use.
        /// </summary>
        [DataMember(Order = 4)]
        [JsonProperty(PropertyName = "ac", NullValueHandling = NullValueHandling.Ignore)]
        public FuturesTradePairConfiguration TradePair 
        {
            get { return _tradePair; } 
            set { _tradePair = value; }
        }

        [DataMember(Order = 5)]
        [JsonProperty(PropertyName = "ai", NullValueHandling = NullValueHandling.Ignore)]
        public FuturesAccountConfiguration AccountConfiguration 
        {
            get { return _accountConfiguration; } 
            set { _accountConfiguration = value; }
        }
    }
}
