/*
 * Encodes and decodes a 9-byte block in place in a DirectBuffer: an 8-byte little-endian request
 * id at offset 0 and a one-byte result code at offset 8. Wrapping and sizing work as in the other
 * messages in this namespace. WrapForEncode fixes the block at 9 bytes, WrapForDecode takes the
 * sender's block length, and Limit checks the new end against the buffer before storing it.
 */
#pragma warning disable 1591

// ReSharper disable once CheckNamespace
namespace BRARIVIA.Core.Server.MarketData
{
    using BRARIVIA.Core.Sbe;

    public sealed class EndDataMessage : ISbeMessage
    {
        public const ushort Block_Length = (ushort)9;
        public const ushort Template_Id = (ushort)5;
        public const ushort Schema_Id = (ushort)1;
        public const ushort Schema_Version = (ushort)1;

        public const string Semantic_Type = "";

        private readonly EndDataMessage _parentMessage;
        private DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;

        public EndDataMessage()
        {
            _parentMessage = this;
        }

        public EndDataMessage(int headerSize) : this()
        {
            // With headerSize 8 the buffer is 17 bytes, and the body occupies bytes 8 to 16.
            WrapForEncode(new DirectBuffer(headerSize + 9), headerSize);
        }

        public ushort BlockLength => (ushort)9;

        public ushort TemplateId => (ushort)5;

        public ushort SchemaId => (ushort)1;

        public ushort SchemaVersion => (ushort)1;

        public string SemanticType => Semantic_Type;

        public DirectBuffer DirectBuffer => _buffer;

        public int Offset => _offset;

        public void WrapForEncode(DirectBuffer buffer, int offset)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = BlockLength;
            _actingVersion = SchemaVersion;
            Limit = offset + _actingBlockLength;
        }

        public void WrapForDecode(DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = actingBlockLength;
            _actingVersion = actingVersion;
            // Limit and Size follow actingBlockLength, while RequestId and ResultCode stay at
            // offsets 0 and 8 whatever its value.
            Limit = offset + _actingBlockLength;
        }

        public int Size
        {
            get
            {
                return _limit - _offset;
            }
        }

        public int Limit
        {
            get
            {
                return _limit;
            }

            set
            {
                _buffer.CheckLimit(value);
                _limit = value;
            }
        }

        public const long RequestIdNullValue = -9223372036854775808L;
        public const long RequestIdMinValue = -9223372036854775807L;
        public const long RequestIdMaxValue = 9223372036854775807L;

        public long RequestId
        {
            get
            {
                return _buffer.Int64GetLittleEndian(_offset + 0);
            }
            set
            {
                _buffer.Int64PutLittleEndian(_offset + 0, value);
            }
        }

        public RequestResultCodes ResultCode
        {
            get
            {
                // The raw byte is cast without checking, so a byte with no named
                // RequestResultCodes member still comes back as that numeric enum value.
                return (RequestResultCodes)_buffer.Uint8Get(_offset + 8);
            }
            set
            {
                // Narrowed to one byte to fit the single-byte slot at offset 8.
                _buffer.Uint8Put(_offset + 8, (byte)value);
            }
        }

    }
}
#pragma warning restore 1591
