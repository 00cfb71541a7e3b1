/*
 * Encodes and decodes a fixed 8-byte message body whose only field is an unsigned 64-bit request
 * id, stored little-endian at the start of the block. The class holds no data of its own. It is a
 * view over a DirectBuffer at an offset, positioned by WrapForEncode, WrapForDecode or the sized
 * constructor, and RequestId reads and writes through that view. Wrapping also moves Limit to the
 * end of the block, so a buffer too short for the block is rejected when it is wrapped.
 */
using Adaptive.SimpleBinaryEncoding;

namespace BRARIVIA.Core.Sbe.Messages
{
    public sealed class HeartbeatMessage : ISbeMessage
    {
        public const ushort Block_Length = (ushort)8;
        public const ushort Template_Id = (ushort)3;
        public const ushort Schema_Id = (ushort)1;
        public const ushort Schema_Version = (ushort)5;
        public const string Semantic_Type = "0";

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

        /// <summary>
        /// Allocates headerSize plus 8 bytes and places the body after the room left for the
        /// header; with headerSize 8 the buffer is 16 bytes, the body spans bytes 8 to 15 and Limit
        /// is 16.
        /// </summary>
        public HeartbeatMessage(int headerSize) : this()
        {
            WrapForEncode(new DirectBuffer(headerSize + BlockLength), headerSize);
        }

        public ushort BlockLength => Block_Length;
        public ushort TemplateId => Template_Id;
        public ushort SchemaId => Schema_Id;
        public ushort SchemaVersion => Schema_Version;
        public string SemanticType => Semantic_Type;
        public DirectBuffer DirectBuffer => _buffer;
        public int Offset => _offset;

        public void WrapForEncode(DirectBuffer buffer, int offset)
        {
            this._buffer = buffer;
            this._offset = offset;
            _actingBlockLength = BlockLength;
            _actingVersion = SchemaVersion;
            Limit = offset + _actingBlockLength;
        }

        /// <summary>
        /// The block length comes from the caller rather than from Block_Length, so Limit and Size
        /// follow the length the sender declared.
        /// </summary>
        public void WrapForDecode(DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            this._buffer = buffer;
            this._offset = offset;
            this._actingBlockLength = actingBlockLength;
            this._actingVersion = actingVersion;
            Limit = offset + _actingBlockLength;
        }

        public int Size => _limit - _offset;

        public int Limit
        {
            get => _limit;
            set
            {
                // CheckLimit runs before the assignment, so a limit past the buffer end throws and
                // leaves _limit unchanged.
                _buffer.CheckLimit(value);
                _limit = value;
            }
        }
        
        /// <summary>
        /// The null marker is ulong.MaxValue, and the maximum sits one below it so that no valid id
        /// matches the marker.
        /// </summary>
        public const ulong RequestIdNullValue = 18446744073709551615UL;
        public const ulong RequestIdMinValue = 0UL;
        public const ulong RequestIdMaxValue = 18446744073709551614UL;

        public ulong RequestId
        {
            get => _buffer.Uint64GetLittleEndian(_offset + 0);
            set => _buffer.Uint64PutLittleEndian(_offset + 0, value);
        }
    }
}
