/*
 * Mirrors the protobuf Timestamp message as seconds plus nanos, keeping each field's presence
 * apart from its value so that an unset field reads as zero and is left off the wire.
 */
using ProtoBuf;

namespace google.protobuf
{
    [ProtoContract]
    public class Timestamp : IExtensible
    {        
        private long? seconds;
        private int? nanos;
        private IExtension extensionObject;

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            => Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);

        [ProtoMember(1, Name = "seconds")]
        public long Seconds
        {
            get => this.seconds ?? 0L;
            set => this.seconds = new long?(value);
        }

        /// <summary>
        /// protobuf-net calls ShouldSerializeX by convention before writing a member, so a Seconds
        /// explicitly set to 0 is still written.
        /// </summary>
        public bool ShouldSerializeSeconds()
            => this.seconds.HasValue;

        /// <summary>
        /// Restores the unset state that an assigned zero cannot express.
        /// </summary>
        public void ResetSeconds()
            => seconds = new long?();

        [ProtoMember(2, Name = "nanos")]
        public int Nanos
        {
            get => this.nanos ?? 0;
            set => this.nanos = new int?(value);
        }

        public bool ShouldSerializeNanos()
            => this.nanos.HasValue;

        public void ResetNanos()
            => nanos = new int?();
    }
}
