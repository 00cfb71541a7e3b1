/*
 * Defines a protobuf-net message rejecting an order request, with a required request id and reject
 * code and an optional text message. Fields not declared here are kept in the extension object.
 */
using System.ComponentModel;
using ProtoBuf;

namespace Order2
{
    [ProtoContract]
    public class OrderRequestReject : IExtensible
    {
        /// <summary>
        /// Created lazily by Extensible.GetExtensionObject when createIfMissing is true.
        /// </summary>
        private IExtension extensionObject;
        private uint requestId;
        private uint rejectCode;
        private string textMessage;

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }

        [ProtoMember(1, IsRequired = true, Name = "request_id")]
        public uint RequestId
        {
            get
            {
                return requestId;
            }
            set
            {
                requestId = value;
            }
        }

        [ProtoMember(2, IsRequired = true, Name = "reject_code")]
        public uint RejectCode
        {
            get
            {
                return rejectCode;
            }
            set
            {
                rejectCode = value;
            }
        }

        [DefaultValue("")]
        [ProtoMember(3, Name = "text_message")]
        public string TextMessage
        {
            get
            {
                // An unset field reads as an empty string, so callers never get null.
                return textMessage ?? string.Empty;
            }
            set
            {
                textMessage = value;
            }
        }

        /// <summary>
        /// protobuf-net finds this by naming convention, so field 3 is written only when explicitly
        /// set, even to an empty string.
        /// </summary>
        public bool ShouldSerializeTextMessage()
        {
            return textMessage != null;
        }

        /// <summary>
        /// Returns the field to unset, so it is left out of output.
        /// </summary>
        public void ResetTextMessage()
        {
            textMessage = null;
        }
    }
}
