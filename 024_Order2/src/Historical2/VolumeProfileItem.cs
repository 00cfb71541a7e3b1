/*
 * Holds one price entry of a volume profile as a protobuf-net message. It has a required scaled
 * price, and its volume is carried both as an obsolete integer field and as a decimal message.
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
    public class VolumeProfileItem : IExtensible
    {
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            => Extensible.GetExtensionObject(ref extensionObject, createIfMissing);

        /// <summary>
        /// ZigZag encoding keeps negative scaled prices short on the wire; for example, -1 encodes
        /// as 1 and 1 encodes as 2.
        /// </summary>
        [ProtoMember(1, IsRequired = true, Name = @"scaled_price", DataFormat = DataFormat.ZigZag)]
        public int ScaledPrice
        {
            get { return __pbn__ScaledPrice; }
            set { __pbn__ScaledPrice = value; }
        }
        
        [ProtoMember(2, IsRequired = false, Name = @"scaled_volume")]
        [global::System.Obsolete]
        public ulong ScaledVolume
        {
            // Unset reads as 0; ShouldSerializeScaledVolume separates that from a stored 0.
            get { return __pbn__ScaledVolume ?? default(ulong); }
            set { __pbn__ScaledVolume = value; }
        }
        public bool ShouldSerializeScaledVolume() => __pbn__ScaledVolume != null;
        public void ResetScaledVolume() => __pbn__ScaledVolume = null;

        [ProtoMember(3, IsRequired = false, Name = @"volume", DataFormat = DataFormat.Default)]
        public global::Cqg.Decimal Volume
        {
            // Null means the decimal volume is absent, and it is not written.
            get { return __pbn__Volume; }
            set { __pbn__Volume = value; }
        }
        private int __pbn__ScaledPrice;
        private ulong? __pbn__ScaledVolume;
        private global::Cqg.Decimal __pbn__Volume;
        private IExtension extensionObject;
    }
}

#pragma warning restore CS1591, CS0612
