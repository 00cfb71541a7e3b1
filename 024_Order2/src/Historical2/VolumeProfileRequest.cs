/*
 * Defines a protobuf-net message that asks for a volume profile: a required request id, optional
 * parameters, and an optional request type held as a uint, with the nested RequestType enum naming
 * its values 1 and 3. Unknown fields are kept in the extension object so they survive a
 * read-and-write cycle.
 */
using global::System;
using global::System.Collections.Generic;
using global::ProtoBuf;

namespace Historical2
{
    [global::ProtoBuf.ProtoContract()]
    public class VolumeProfileRequest : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }

        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"request_id")]
        public uint RequestId { get; set; }
        
        private Historical2.VolumeProfileParameters _volume_profile_parameters = null;
        [global::ProtoBuf.ProtoMember(2, Name=@"volume_profile_parameters")]
        public Historical2.VolumeProfileParameters VolumeProfileParameters
        {
            // Null when the field was absent; a null value is not written.
            get { return _volume_profile_parameters; }
            set { _volume_profile_parameters = value; }
        }
        
        private uint? _request_type;
        [global::ProtoBuf.ProtoMember(3, IsRequired = false)]
        public uint request_type
        {
            // An unset type reads as 0, which is neither RequestType value;
            // ShouldSerializerequest_type tells absence apart, and Resetrequest_type clears the
            // field back to null.
            get { return _request_type ?? default(uint); }
            set { _request_type = value; }
        }
        public bool ShouldSerializerequest_type() => _request_type != null;
        public void Resetrequest_type() => _request_type = default;
        [global::ProtoBuf.ProtoContract()]
        public enum RequestType
        {
            
            [global::ProtoBuf.ProtoEnum(Name = @"REQUEST_TYPE_GET")]
            RequestTypeGet = 1,
            [global::ProtoBuf.ProtoEnum(Name = @"REQUEST_TYPE_DROP")]
            RequestTypeDrop = 3,
        }
    
    }
}
