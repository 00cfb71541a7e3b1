using System;
using Newtonsoft.Json;
using BRARIVIA.Bittrex.SystemMessages;

namespace BRARIVIA.Bittrex.SignalR.Model
{
    /// <summary>
    /// Values of the "TY" field; with no StringEnumConverter on Type, Newtonsoft reads a number by
    /// its position here, so reordering changes which event 0..3 means.
    /// </summary>
    internal enum OrderType
    {
        Open,
        Partial,
        Fill,
        Cancel,
    }

    /// <summary>
    /// Declared order fixes the numeric values: Buy is 0 and Sell is 1.
    /// </summary>
    internal enum OrderTypes
    {
        Buy,
        Sell
    }
    
    /// <summary>
    /// Explicit numbers tie each entry kind to its value; keep them fixed if entries are added.
    /// </summary>
    internal enum OrderBookEntryTypes
    {
        Add = 0,
        Remove = 1,
        Update = 2
    }

    /// <summary>
    /// Full response that arrived from Bittrex server from OrderModel event
    /// </summary>
    // ReSharper disable once InconsistentNaming
    internal class OrderModelResponse : BaseResponse
    {
        /// <summary>
        /// Fixes the channel to OrderModel so dispatch on ChanelType needs no field from the
        /// message.
        /// </summary>
        public OrderModelResponse()
            : base(MessageChanelTypes.OrderModel)
        {
        }

        /// <summary>
        /// Unique identifier of your account.
        /// </summary>
        [JsonProperty(PropertyName = "w", NullValueHandling = NullValueHandling.Ignore)]
		public Guid AccountUuid { get; set; }

        /// <summary>
        /// Increments monotonically with every event sent.
        /// Account events carry a nonce in the order which the events were placed, 
        /// but you may receive them out of order so you must use the nonce to determine if you are missing any.
        ///if you see a nonce that has a gap between it and the last seen nonce you can query GetOrderHistory
        /// </summary>
        [JsonProperty(PropertyName = "N", NullValueHandling = NullValueHandling.Ignore)]
        public int Nonce { get; set; }

        /// <summary>
        /// Type of event that triggered account update.
        /// </summary>
        [JsonProperty(PropertyName = "TY", NullValueHandling = NullValueHandling.Ignore)]
        public OrderType Type { get; set; }

        /// <summary>
        /// The order which has been updated.
        /// </summary>
        [JsonProperty(PropertyName = "o", NullValueHandling = NullValueHandling.Ignore)]
        public OrderDelta Delta { get; set; }
    }
}
