/*
 * Reads and writes one 16-byte trade record in place inside a shared DirectBuffer: an 8-byte Time
 * at offset 0 and an 8-byte signed Price at offset 8. The instance must be wrapped through a Wrap
 * method or the headerSize constructor before any property is used. Limit then marks the first
 * byte after the record. Unlike the 17-byte trade layout with template id 101, this one carries no
 * type or volume and keeps Price as a signed 64-bit value.
 */
#pragma warning disable 1591

namespace BRARIVIA.Core.Storage.Messages
{
    using BRARIVIA.Core.Sbe;
    
    public sealed class IndexTradeMessage : ISbeMessage
    {
        public const ushort Block_Length = (ushort)16;
        public const ushort Template_Id = (ushort)107;
        public const ushort Schema_Id = (ushort)1;
        public const ushort Schema_Version = (ushort)1;
        public const string Semantic_Type = "";

        private readonly IndexTradeMessage _parentMessage;
        private DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;
        
        public IndexTradeMessage()
        {
            _parentMessage = this;
        }

        /// <summary>
        /// With headerSize 4, the buffer is 20 bytes, the record occupies bytes 4 to 19, and Limit
        /// is 20.
        /// </summary>
        public IndexTradeMessage(int headerSize) : this()
        {
            WrapForEncode(new DirectBuffer(headerSize + Block_Length), headerSize);
        }
        
        public ushort BlockLength => (ushort)16;
        
        public ushort TemplateId => (ushort)107;
        
        public ushort SchemaId => (ushort)1;
        
        public ushort SchemaVersion => (ushort)1;
        
        public string SemanticType => "";
        
        public DirectBuffer DirectBuffer => _buffer;
        
        public int Offset => _offset;

        public void WrapForEncode(DirectBuffer buffer, int offset)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = (int)BlockLength;
            _actingVersion = (int)SchemaVersion;
            Limit = offset + _actingBlockLength;
        }
            
        /// <summary>
        /// Limit and Size follow the given block length, while the two fields stay at offsets 0 and
        /// 8 whatever that length is.
        /// </summary>
        public void WrapForDecode(DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = actingBlockLength;
            _actingVersion = actingVersion;
            Limit = offset + _actingBlockLength;
        }

        public int Size => _limit - _offset;
                    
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
        
        
        public const long TimeNullValue = -9223372036854775808L;
        public const long TimeMinValue = -9223372036854775807L;
        public const long TimeMaxValue = 9223372036854775807L;
        public long Time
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
        
        
        /// <summary>
        /// Price uses the same reserved null as Time: long.MinValue means no value and real prices
        /// start one above it, and the setter writes any value unchecked.
        /// </summary>
        public const long PriceNullValue = -9223372036854775808L;
        public const long PriceMinValue = -9223372036854775807L;
        public const long PriceMaxValue = 9223372036854775807L;
        public long Price
        {
            get
            {
                return _buffer.Int64GetLittleEndian(_offset + 8);
            }
            set
            {
                _buffer.Int64PutLittleEndian(_offset + 8, value);
            }
        }
        
    }
}
#pragma warning restore 1591
