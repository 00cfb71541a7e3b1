/*
 * Reads and writes one 32-byte candle record in place inside a shared DirectBuffer: two 8-byte
 * times followed by four 4-byte signed prices. An instance does nothing useful until a Wrap method
 * or the headerSize constructor points it at a buffer position. From then on, each property works
 * directly on the bytes at that offset plus its fixed displacement, so two instances wrapped at
 * the same position see each other's writes. Limit is checked against the buffer whenever it is
 * set and marks the record's end for whatever comes next.
 */
#pragma warning disable 1591

namespace BRARIVIA.Core.Storage.Messages
{
    using BRARIVIA.Core.Sbe;
    
    public sealed class IndexCandleMessage : ISbeMessage
    {
        /// <summary>
        /// The block length is 8 + 8 + 4 * 4 = 32, and the offsets 0, 8, 16, 20, 24 and 28 below
        /// must stay consistent with it.
        /// </summary>
        public const ushort Block_Length = (ushort)32;
        public const ushort Template_Id = (ushort)129;
        public const ushort Schema_Id = (ushort)1;
        public const ushort Schema_Version = (ushort)1;
        public const string Semantic_Type = "";

        private readonly IndexCandleMessage _parentMessage;
        private DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;
        
        public IndexCandleMessage()
        {
            _parentMessage = this;
        }

        /// <summary>
        /// With headerSize 10, this allocates a 42-byte buffer with the candle at bytes 10 to 41
        /// and Limit 42.
        /// </summary>
        public IndexCandleMessage(int headerSize) : this()
        {
            WrapForEncode(new DirectBuffer(headerSize + Block_Length), headerSize);
        }
        
        public ushort BlockLength => (ushort)32;
        
        public ushort TemplateId => (ushort)129;
        
        public ushort SchemaId => (ushort)1;
        
        public ushort SchemaVersion => (ushort)1;
        
        public string SemanticType => "";
        
        public DirectBuffer DirectBuffer => _buffer;
        
        public int Offset => _offset;

        public void WrapForEncode(DirectBuffer buffer, int offset)
        {
            _buffer = buffer;
            _offset = offset;
            // Encoding uses this type's own block length and version, unlike WrapForDecode, which
            // takes both from the caller.
            _actingBlockLength = (int)BlockLength;
            _actingVersion = (int)SchemaVersion;
            Limit = offset + _actingBlockLength;
        }
            
        /// <summary>
        /// Limit follows the given block length rather than 32, so Size reports the stored length:
        /// with actingBlockLength 40 at offset 0, Limit is 40, although ClosePrice still ends at
        /// byte 31.
        /// </summary>
        public void WrapForDecode(DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = actingBlockLength;
            _actingVersion = actingVersion;
            Limit = offset + _actingBlockLength;
        }

        /// <summary>
        /// Size is the distance from the wrapped offset to the current Limit, whether Limit came
        /// from the last wrap or was set directly.
        /// </summary>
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
        
        
        public const long OpenTimeNullValue = -9223372036854775808L;
        public const long OpenTimeMinValue = -9223372036854775807L;
        public const long OpenTimeMaxValue = 9223372036854775807L;
        public long OpenTime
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
        
        
        public const long CloseTimeNullValue = -9223372036854775808L;
        public const long CloseTimeMinValue = -9223372036854775807L;
        public const long CloseTimeMaxValue = 9223372036854775807L;
        public long CloseTime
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
        
        
        /// <summary>
        /// int.MinValue marks a missing price, so real prices run from -2147483647 upward; nothing
        /// stops a setter from writing the marker itself.
        /// </summary>
        public const int OpenPriceNullValue = -2147483648;
        public const int OpenPriceMinValue = -2147483647;
        public const int OpenPriceMaxValue = 2147483647;
        public int OpenPrice
        {
            get
            {
                // The four prices sit back to back at offsets 16, 20, 24 and 28, and each is read
                // as a signed 32-bit value.
                return _buffer.Int32GetLittleEndian(_offset + 16);
            }
            set
            {
                _buffer.Int32PutLittleEndian(_offset + 16, value);
            }
        }
        
        
        public const int HighPriceNullValue = -2147483648;
        public const int HighPriceMinValue = -2147483647;
        public const int HighPriceMaxValue = 2147483647;
        public int HighPrice
        {
            get
            {
                return _buffer.Int32GetLittleEndian(_offset + 20);
            }
            set
            {
                _buffer.Int32PutLittleEndian(_offset + 20, value);
            }
        }
        
        
        public const int LowPriceNullValue = -2147483648;
        public const int LowPriceMinValue = -2147483647;
        public const int LowPriceMaxValue = 2147483647;
        public int LowPrice
        {
            get
            {
                return _buffer.Int32GetLittleEndian(_offset + 24);
            }
            set
            {
                _buffer.Int32PutLittleEndian(_offset + 24, value);
            }
        }
        
        
        public const int ClosePriceNullValue = -2147483648;
        public const int ClosePriceMinValue = -2147483647;
        public const int ClosePriceMaxValue = 2147483647;
        public int ClosePrice
        {
            get
            {
                return _buffer.Int32GetLittleEndian(_offset + 28);
            }
            set
            {
                _buffer.Int32PutLittleEndian(_offset + 28, value);
            }
        }
        
    }
}
#pragma warning restore 1591
