/*
 * Requests or cancels a subscription to hedge books for an instance id, using protobuf-net
 * presence tracking for both fields.
 */
using ProtoBuf;

namespace Otc1
{
    [global::ProtoBuf.ProtoContract()]
    public class HedgeBooksSubscription :
        global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;
        private bool? __pbn__subscribe;

        [global::ProtoBuf.ProtoMember(1, Name = @"subscribe")]
        [global::System.ComponentModel.DefaultValue(true)]
        public bool Subscribe
        {
            // Reads true when unset, so only an explicit false asks to unsubscribe; an explicit
            // true is still written because ShouldSerializeSubscribe checks the backing field.
            get { return __pbn__subscribe ?? true; }
            set { __pbn__subscribe = value; }
        }
        public bool ShouldSerializeSubscribe() => __pbn__subscribe != null;
        public void ResetSubscribe() => __pbn__subscribe = null;

        private uint? __pbn__otc_instance_id;

        [global::ProtoBuf.ProtoMember(2, Name = @"otc_instance_id")]
        public uint OtcInstanceId
        {
            // Reads 0 when unset; ShouldSerializeOtcInstanceId tells an explicit 0 apart from a
            // missing id.
            get { return __pbn__otc_instance_id ?? default(uint); }
            set { __pbn__otc_instance_id = value; }
        }

        public bool ShouldSerializeOtcInstanceId() => __pbn__otc_instance_id != null;

        public void ResetOtcInstanceId() => __pbn__otc_instance_id = null;

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
    }
}
