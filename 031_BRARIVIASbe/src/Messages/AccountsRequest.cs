/* Generated SBE (Simple Binary Encoding) message codec. */
#pragma warning disable 1591 // suppress missing XML documentation on public fields and methods

namespace BRARIVIA.Sbe.Messages
{
    using BRARIVIA.Sbe.Base;

    /// <summary>
    /// Encodes and decodes a fixed 13-byte block inside a DirectBuffer. The block holds a request
    /// id, an account id and a one-byte subscribe flag. A caller wraps the instance over a buffer
    /// and offset before using the properties. WrapForEncode uses this codec's own block length and
    /// version, while WrapForDecode takes both from the caller. Each property then reads or writes
    /// the buffer directly at a fixed distance from the wrap offset. Nothing is cached, so one
    /// instance can be rewrapped for message after message.
    /// </summary>
    public sealed class AccountsRequest
    {
        private readonly AccountsRequest _parentMessage;
        private BRARIVIA.Sbe.Base.DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;

        public const ushort BlockLength = (ushort)13;
        public const ushort TemplateId = (ushort)26;
        public const ushort BLOCK_LENGTH = BlockLength, TEMPLATE_ID = TemplateId; // the names the connector reads them by
        public const ushort SchemaId = (ushort)1;
        public const ushort Schema_Version = (ushort)6;
        public const string SemanticType = "";

        public AccountsRequest()
        {
            this._parentMessage = this;
        }

        public int Offset => this._offset;

        public void WrapForEncode(BRARIVIA.Sbe.Base.DirectBuffer buffer, int offset)
        {
            this._buffer = buffer;
            this._offset = offset;
            this._actingBlockLength = 13;
            this._actingVersion = 6;
            // Limit marks the end of the fixed block: with offset 100 it becomes 113, so Size
            // reports 13.
            this.Limit = offset + this._actingBlockLength;
        }

        public void WrapForDecode(BRARIVIA.Sbe.Base.DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            this._buffer = buffer;
            this._offset = offset;
            this._actingBlockLength = actingBlockLength;
            this._actingVersion = actingVersion;
            // The block length comes from the caller rather than BlockLength. With offset 0 and
            // length 16, Limit is 16, but the fields are still read at 0, 8 and 12.
            this.Limit = offset + this._actingBlockLength;
        }

        /// <summary>
        /// Bytes from the wrap offset to the current limit, which equals the acting block length
        /// right after either wrap.
        /// </summary>
        public int Size => this._limit - this._offset;

        public int Limit
        {
            get => this._limit;

            set
            {
                // The new limit is passed to the buffer's CheckLimit before _limit changes.
                this._buffer.CheckLimit(value);
                this._limit = value;
            }
        }

        public const int RequestIdId = 1;
        /// <summary>
        /// All bits set (ulong.MaxValue) marks an absent id, which is why the largest real value is
        /// one lower.
        /// </summary>
        public const ulong RequestIdNullValue = 18446744073709551615UL;
        public const ulong RequestIdMinValue = 0x0UL;
        public const ulong RequestIdMaxValue = 18446744073709551614UL;

        /// <summary>
        /// Returns fixed text for Epoch, TimeUnit and SemanticType and an empty string for any
        /// other kind. Every field of this message gives the same answers.
        /// </summary>
        public static string RequestIdMetaAttribute(MetaAttribute metaAttribute)
        {
            switch (metaAttribute)
            {
                case MetaAttribute.Epoch: return "unix";
                case MetaAttribute.TimeUnit: return "nanosecond";
                case MetaAttribute.SemanticType: return "";
            }

            return string.Empty;
        }

        public ulong RequestId
        {
            // Bytes 0 to 7 of the block, read and written little-endian whatever the host byte
            // order.
            get => this._buffer.Uint64GetLittleEndian(this._offset + 0);
            set => this._buffer.Uint64PutLittleEndian(this._offset + 0, value);
        }

        public const int AccountIdId = 2;
        /// <summary>
        /// int.MinValue is reserved as the null marker, so the lowest real id is int.MinValue + 1.
        /// </summary>
        public const int AccountIdNullValue = -2147483648;
        public const int AccountIdMinValue = -2147483647;
        public const int AccountIdMaxValue = 2147483647;

        public static string AccountIdMetaAttribute(MetaAttribute metaAttribute)
        {
            switch (metaAttribute)
            {
                case MetaAttribute.Epoch: return "unix";
                case MetaAttribute.TimeUnit: return "nanosecond";
                case MetaAttribute.SemanticType: return "";
            }

            return string.Empty;
        }

        public int AccountId
        {
            // Bytes 8 to 11, little-endian.
            get => this._buffer.Int32GetLittleEndian(this._offset + 8);
            set => this._buffer.Int32PutLittleEndian(this._offset + 8, value);
        }

        public const int IsSubscribeId = 3;

        public static string IsSubscribeMetaAttribute(MetaAttribute metaAttribute)
        {
            switch (metaAttribute)
            {
                case MetaAttribute.Epoch: return "unix";
                case MetaAttribute.TimeUnit: return "nanosecond";
                case MetaAttribute.SemanticType: return "";
            }

            return string.Empty;
        }

        public BRARIVIA.Sbe.Messages.BooleanType IsSubscribe
        {
            // The single byte at 12 is the last byte of the 13-byte block. The cast yields a
            // BooleanType for any byte, including values the enum does not name.
            get => (BRARIVIA.Sbe.Messages.BooleanType)this._buffer.Uint8Get(this._offset + 12);
            set => this._buffer.Uint8Put(this._offset + 12, (byte)value);
        }
    }
}
