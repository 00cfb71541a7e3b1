/*
 * Defines two protobuf-net messages: a request with a required string option maturity id, and a
 * report with an optional signed integer strike. Both keep unknown fields in their extension
 * objects, so those fields survive a round trip.
 */
using global::System;
using global::System.Collections.Generic;
using global::ProtoBuf;

namespace MarketData2
{
    [global::ProtoBuf.ProtoContract()]
    public class AtTheMoneyStrikeReport : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
        
        private int? _strike;
        /// <summary>
        /// ZigZag encoding keeps negative strikes compact, e.g. -3 is written as 5 and 3 as 6. An
        /// unset value reads as 0, and ShouldSerializeStrike separates that from an explicit 0.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"strike", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
        public int Strike
        {
            get { return _strike ?? default(int); }
            set { _strike = value; }
        }
        public bool ShouldSerializeStrike() => _strike != null;
        public void ResetStrike() => _strike = default;
    }
    
    [global::ProtoBuf.ProtoContract()]
    public class AtTheMoneyStrikeRequest : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }

        /// <summary>
        /// A required field with a plain auto-property, so there is no ShouldSerialize or Reset
        /// pair and its default is null.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"option_maturity_id")]
        public string OptionMaturityId { get; set; }
    }
}
