/*
 * Models the attributes of a single trade as a protobuf-net message. It holds the buyer and seller
 * as signed integers, the trade type and match id as strings, and an optional agreement timestamp.
 * Each scalar lives in a nullable backing field, so the serializer writes only values that were
 * assigned. Getters return zero or an empty string for fields that were never set.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using ProtoBuf;

#pragma warning disable CS1591, CS0612, CS3021, IDE1006
namespace MarketData2
{
    [global::ProtoBuf.ProtoContract()]
    public class TradeAttributes : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// Holds wire fields that match no member here, so they survive a read followed by a
        /// re-write; it is created on demand through GetExtensionObject at the end of the class.
        /// </summary>
        private global::ProtoBuf.IExtension __pbn__extensionData;
        /// <summary>
        /// ZigZag maps signed values to small unsigned ones before varint encoding, for example -1
        /// becomes 1 and 1 becomes 2, so small negative ids take one byte instead of ten.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, Name = @"buyer", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
        public int Buyer
        {
          get { return __pbn__Buyer.GetValueOrDefault(); }
          set { __pbn__Buyer = value; }
        }
        /// <summary>
        /// The serializer uses this as the presence test: an explicitly assigned 0 is still
        /// written, while a never-set or reset value is skipped.
        /// </summary>
        public bool ShouldSerializeBuyer() => __pbn__Buyer != null;
        public void ResetBuyer() => __pbn__Buyer = null;
        private int? __pbn__Buyer;

        [global::ProtoBuf.ProtoMember(2, Name = @"seller", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
        public int Seller
        {
          get { return __pbn__Seller.GetValueOrDefault(); }
          set { __pbn__Seller = value; }
        }
        public bool ShouldSerializeSeller() => __pbn__Seller != null;
        public void ResetSeller() => __pbn__Seller = null;
        private int? __pbn__Seller;

        [global::ProtoBuf.ProtoMember(3, Name = @"trade_type")]
        [global::System.ComponentModel.DefaultValue("")]
        public string TradeType
        {
          // An unset field reads as empty, so only ShouldSerializeTradeType tells it apart from an
          // explicit empty string.
          get { return __pbn__TradeType ?? string.Empty; }
          set { __pbn__TradeType = value; }
        }
        public bool ShouldSerializeTradeType() => __pbn__TradeType != null;
        public void ResetTradeType() => __pbn__TradeType = null;
        private string __pbn__TradeType;

        [global::ProtoBuf.ProtoMember(4, Name = @"match_id")]
        [global::System.ComponentModel.DefaultValue("")]
        public string MatchId
        {
          get { return __pbn__MatchId ?? string.Empty; }
          set { __pbn__MatchId = value; }
        }
        public bool ShouldSerializeMatchId() => __pbn__MatchId != null;
        public void ResetMatchId() => __pbn__MatchId = null;
        private string __pbn__MatchId;

        /// <summary>
        /// WellKnown writes the value as a protobuf Timestamp; there is no ShouldSerialize pair, so
        /// a null here is what leaves the field off the wire.
        /// </summary>
        [global::ProtoBuf.ProtoMember(5, Name = @"agreement_time_utc", DataFormat = global::ProtoBuf.DataFormat.WellKnown)]
        public DateTime? AgreementTimeUtc
        {
          get { return __pbn__AgreementTimeUtc; }
          set { __pbn__AgreementTimeUtc = value; }
        }
        private DateTime? __pbn__AgreementTimeUtc;

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
          => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
    }

}

#pragma warning restore CS1591, CS0612, CS3021, IDE1006
