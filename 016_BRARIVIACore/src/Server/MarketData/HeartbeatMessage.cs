/*
 * Encodes and decodes an 8-byte block whose only field is a little-endian 64-bit Id at offset 0,
 * read and written in place in a DirectBuffer. Wrapping works as in the other message types here:
 * encoding fixes the block at 8 bytes, and decoding takes the sender's block length. Setting Limit
 * checks the new end against the buffer before it is stored.
 */
#pragma warning disable 1591

// ReSharper disable once CheckNamespace
namespace BRARIVIA.Core.Server.MarketData
{
    using BRARIVIA.Core.Sbe;

    public sealed class HeartbeatMessage : ISbeMessage
    {
        public const ushort Block_Length = (ushort)8;
        public const ushort Template_Id = (ushort)1;
        public const ushort Schema_Id = (ushort)1;
        public const ushort Schema_Version = (ushort)1;

        public const string Semantic_Type = "";

        private readonly HeartbeatMessage _parentMessage;
        private DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;

        public HeartbeatMessage()
        {
            _parentMessage = this;
        }

        public HeartbeatMessage(int headerSize) : this()
        {
            // The buffer is exactly headerSize + 8 bytes, so the encoded Limit equals the buffer
            // length and no spare room is left.
            WrapForEncode(new DirectBuffer(headerSize + 8), headerSize);
        }

        public ushort BlockLength => (ushort)8;

        public ushort TemplateId => (ushort)1;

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
            Limit = offset + _actingBlockLength;
        }

        public int Size
        {
            get
            {
                // Distance from the body start to Limit; after WrapForEncode at offset 8 this is
                // 16 - 8 = 8.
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

        /// <summary>
        /// Null is long.MinValue and valid values start one above it, so the null marker can't be a
        /// real Id; the getter does not compare against it.
        /// </summary>
        public const long IdNullValue = -9223372036854775808L;
        public const long IdMinValue = -9223372036854775807L;
        public const long IdMaxValue = 9223372036854775807L;

        public long Id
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

    }
}
#pragma warning restore 1591
