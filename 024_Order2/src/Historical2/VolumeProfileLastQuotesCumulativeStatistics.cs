/*
 * Carries cumulative last-quote statistics for a volume profile as a protobuf-net message in which
 * every field is optional. Prices are ZigZag integers. Ask and bid trade volumes each appear
 * twice: as obsolete scaled doubles on tags 3 and 4, and as doubles on tags 5 and 6. Every
 * property pairs a nullable backing field with ShouldSerialize and Reset methods, so presence, not
 * value, decides what is written.
 */
using global::System;
using global::System.Collections;
using ProtoBuf;
using global::System.Collections.Generic;
using global::System.ComponentModel;
using global::System.Diagnostics;
using global::ProtoBuf.Meta;

#pragma warning disable CS1591, CS0612

namespace Historical2
{ 
    [ProtoContract()]
    public class VolumeProfileLastQuotesCumulativeStatistics : IExtensible
    {
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            => Extensible.GetExtensionObject(ref extensionObject, createIfMissing);

        /// <summary>
        /// Unset reads as 0. A negative price such as -3 zigzags to 5 and takes one byte.
        /// </summary>
        [ProtoMember(1, IsRequired = false, Name = @"scaled_last_ask_price", DataFormat = DataFormat.ZigZag)]
        public int ScaledLastAskPrice
        {
            get { return __pbn__ScaledLastAskPrice ?? default(int); }
            set { __pbn__ScaledLastAskPrice = value; }
        }
        public bool ShouldSerializeScaledLastAskPrice() => __pbn__ScaledLastAskPrice != null;
        public void ResetScaledLastAskPrice() => __pbn__ScaledLastAskPrice = null;

        [ProtoMember(2, IsRequired = false, Name = @"scaled_last_bid_price", DataFormat = DataFormat.ZigZag)]
        public int ScaledLastBidPrice
        {
            get { return __pbn__ScaledLastBidPrice ?? default(int); }
            set { __pbn__ScaledLastBidPrice = value; }
        }
        public bool ShouldSerializeScaledLastBidPrice() => __pbn__ScaledLastBidPrice != null;
        public void ResetScaledLastBidPrice() => __pbn__ScaledLastBidPrice = null;

        [ProtoMember(3, IsRequired = false, Name = @"scaled_ask_trade_volume")]
        [global::System.Obsolete]
        public double ScaledAskTradeVolume
        {
            // Tag 3 is marked obsolete, but it is still read, and written when set, alongside
            // AskTradeVolume on tag 5.
            get { return __pbn__ScaledAskTradeVolume ?? default(double); }
            set { __pbn__ScaledAskTradeVolume = value; }
        }
        public bool ShouldSerializeScaledAskTradeVolume() => __pbn__ScaledAskTradeVolume != null;
        public void ResetScaledAskTradeVolume() => __pbn__ScaledAskTradeVolume = null;

        /// <summary>
        /// This is declared before tag 4 because tag numbers, not member order, identify fields.
        /// Reordering members changes nothing on the wire, while renumbering would break existing
        /// messages.
        /// </summary>
        [ProtoMember(5, IsRequired = false, Name = @"ask_trade_volume")]
        public double AskTradeVolume
        {
            get { return __pbn__AskTradeVolume ?? default(double); }
            set { __pbn__AskTradeVolume = value; }
        }
        public bool ShouldSerializeAskTradeVolume() => __pbn__AskTradeVolume != null;
        public void ResetAskTradeVolume() => __pbn__AskTradeVolume = null;

        [ProtoMember(4, IsRequired = false, Name = @"scaled_bid_trade_volume")]
        [global::System.Obsolete]
        public double ScaledBidTradeVolume
        {
            get { return __pbn__ScaledBidTradeVolume ?? default(double); }
            set { __pbn__ScaledBidTradeVolume = value; }
        }
        public bool ShouldSerializeScaledBidTradeVolume() => __pbn__ScaledBidTradeVolume != null;
        public void ResetScaledBidTradeVolume() => __pbn__ScaledBidTradeVolume = null;

        [ProtoMember(6, IsRequired = false, Name = @"bid_trade_volume")]
        public double BidTradeVolume
        {
            // Unset reads as 0.0; only ShouldSerializeBidTradeVolume tells it apart from an
            // explicit zero.
            get { return __pbn__BidTradeVolume ?? default(double); }
            set { __pbn__BidTradeVolume = value; }
        }
        public bool ShouldSerializeBidTradeVolume() => __pbn__BidTradeVolume != null;
        public void ResetBidTradeVolume() => __pbn__BidTradeVolume = null;
        /// <summary>
        /// Null in any of these means the field was absent in the message or was cleared by its
        /// Reset method.
        /// </summary>
        private int? __pbn__ScaledLastAskPrice;
        private int? __pbn__ScaledLastBidPrice;
        private double? __pbn__ScaledAskTradeVolume;
        private double? __pbn__AskTradeVolume;
        private double? __pbn__ScaledBidTradeVolume;
        private double? __pbn__BidTradeVolume;
        private IExtension extensionObject;
    }
}

#pragma warning restore CS1591, CS0612
