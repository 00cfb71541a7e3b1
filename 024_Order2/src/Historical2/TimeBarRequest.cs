/*
 * Describes one time bar request as a protobuf-net message. It holds a required request id, an
 * optional parameters message, and a request kind stored as a raw number whose meanings are listed
 * by the nested RequestType enum. Callers cast between the uint property and the enum.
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
    public class TimeBarRequest : IExtensible
    {
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            => Extensible.GetExtensionObject(ref extensionObject, createIfMissing);

        [ProtoMember(1, IsRequired = true, Name = @"request_id")]
        public uint RequestId
        {
            get { return __pbn__RequestId; }
            set { __pbn__RequestId = value; }
        }
        
        [ProtoMember(2, IsRequired = false, Name = @"time_bar_parameters")]
        public global::Historical2.TimeBarParameters TimeBarParameters
        {
            // Null leaves tag 2 off the wire.
            get { return __pbn__TimeBarParameters; }
            set { __pbn__TimeBarParameters = value; }
        }

        /// <summary>
        /// Unset reads as 0, a value no RequestType member has; ShouldSerializerequest_type tells
        /// an absent kind from a stored one.
        /// </summary>
        [ProtoMember(3)]
        public uint request_type
        {
            get { return __pbn__request_type ?? default(uint); }
            set { __pbn__request_type = value; }
        }
        public bool ShouldSerializerequest_type() => __pbn__request_type != null;
        public void Resetrequest_type() => __pbn__request_type = null;

        /// <summary>
        /// Values start at 1 and are stored by cast, so (uint)RequestType.RequestTypeDrop puts 3
        /// into request_type.
        /// </summary>
        [ProtoContract()]
        public enum RequestType
        {
            
            [ProtoEnum(Name = @"REQUEST_TYPE_GET")]
            RequestTypeGet = 1,
            [ProtoEnum(Name = @"REQUEST_TYPE_SUBSCRIBE")]
            RequestTypeSubscribe = 2,
            [ProtoEnum(Name = @"REQUEST_TYPE_DROP")]
            RequestTypeDrop = 3
        }

        private uint __pbn__RequestId;
        private uint? __pbn__request_type;
        private global::Historical2.TimeBarParameters __pbn__TimeBarParameters;
        private IExtension extensionObject;
    }
}

#pragma warning restore CS1591, CS0612
