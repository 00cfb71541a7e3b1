/*
 * Reads and writes an 8-byte block holding a single little-endian long, RequestId, directly in a
 * DirectBuffer, using template id 4. A caller binds a buffer and offset with WrapForEncode or
 * WrapForDecode before touching RequestId, Size or Limit, since each uses the stored buffer and
 * offset. Limit sits just past the block and is passed to the buffer's CheckLimit whenever it is
 * set.
 */
using BRARIVIA.Core.Server.MarketData;
using BRARIVIA.Core.Sbe;

namespace BRARIVIA.Core.Server.MarketData
{
    public sealed class BeginDataMessage : BRARIVIA.Core.Sbe.ISbeMessage
    {
        /// <summary>
        /// One 8-byte long fills the whole block, so the block length is 8.
        /// </summary>
        public const ushort Block_Length = (ushort)8;
        public const ushort Template_Id = (ushort)4;
        public const ushort Schema_Id = (ushort)1;
        public const ushort Schema_Version = (ushort)1;
        public const string Semantic_Type = "";

        private readonly BeginDataMessage _parentMessage;
        private BRARIVIA.Core.Sbe.DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;
    
        public BeginDataMessage()
        {
            _parentMessage = this;
        }

        /// <summary>
        /// For headerSize 8 this allocates 16 bytes, writes RequestId into bytes 8 to 15 and sets
        /// Limit to 16.
        /// </summary>
        public BeginDataMessage(int headerSize)
            : this()
        {
            WrapForEncode(new BRARIVIA.Core.Sbe.DirectBuffer(headerSize + Block_Length), headerSize);
        }

        public ushort BlockLength
        {
            get { return (ushort)8; }
        }

        public ushort TemplateId
        {
            get { return (ushort)4; }
        }

        public ushort SchemaId
        {
            get { return (ushort)1; }
        }

        public ushort SchemaVersion
        {
            get { return (ushort)1; }
        }
      
        public string SemanticType
        {
            get { return ""; }
        }

        public BRARIVIA.Core.Sbe.DirectBuffer DirectBuffer
        {
            get { return _buffer; }
        }

        public int Offset
        {
            get { return _offset; }
        }

        public void WrapForEncode(BRARIVIA.Core.Sbe.DirectBuffer buffer, int offset)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = BlockLength;
            _actingVersion = SchemaVersion;
            Limit = offset + _actingBlockLength;
        }
    
        /// <summary>
        /// Limit follows the caller's acting block length, yet RequestId is always read from offset
        /// 0 of the block.
        /// </summary>
        public void WrapForDecode(BRARIVIA.Core.Sbe.DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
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
                // Right after WrapForEncode at offset 8, Limit is 16 and Size is 8.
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
        /// long.MinValue serves as the null marker, so the valid range begins one above it.
        /// </summary>
        public const long RequestIdNullValue = -9223372036854775808L;
        public const long RequestIdMinValue = -9223372036854775807L;
        public const long RequestIdMaxValue = 9223372036854775807L;
    
        public long RequestId
        {
            get
            {
                // RequestId is read from the first eight block bytes in little-endian order.
                return _buffer.Int64GetLittleEndian(_offset + 0);
            }
            set
            {
                _buffer.Int64PutLittleEndian(_offset + 0, value);
            }
        }
    }
}
