/*
 * Reads and writes a fixed 33-byte block of five signed fields directly in a DirectBuffer at a
 * chosen offset. A caller must first call WrapForEncode or WrapForDecode to bind a buffer and
 * offset, because every field property, Size and Limit works on the stored _buffer and _offset.
 * Encoding takes the block length from the class itself, while decoding takes it from the caller,
 * and either way Limit ends up just past the block. The four longs are little-endian at offsets 0,
 * 8, 16 and 24, and the sbyte Interval sits at offset 32.
 */
using BRARIVIA.Core.Server.MarketData;
using BRARIVIA.Core.Sbe;

namespace BRARIVIA.Core.Server.MarketData
{
    public sealed class AllPricesMarketDataRequestMessage : BRARIVIA.Core.Sbe.ISbeMessage
    {
        /// <summary>
        /// Equals the summed field widths, four 8-byte longs plus one sbyte, 4*8+1 = 33, so
        /// Interval at offset 32 ends exactly at the block end.
        /// </summary>
        public const ushort Block_Length = (ushort)33;
        public const ushort Template_Id = (ushort)12;
        public const ushort Schema_Id = (ushort)1;
        public const ushort Schema_Version = (ushort)1;
        public const string Semantic_Type = "";

        private readonly AllPricesMarketDataRequestMessage _parentMessage;
        private BRARIVIA.Core.Sbe.DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;
    
        public AllPricesMarketDataRequestMessage()
        {
            _parentMessage = this;
        }

        /// <summary>
        /// Allocates room for headerSize leading bytes plus the block and wraps for encoding after
        /// them; for headerSize 8 the buffer holds 41 bytes, fields start at 8, Limit is 41 and
        /// Size is 33.
        /// </summary>
        public AllPricesMarketDataRequestMessage(int headerSize)
            : this()
        {
            WrapForEncode(new BRARIVIA.Core.Sbe.DirectBuffer(headerSize + Block_Length), headerSize);
        }

        public ushort BlockLength
        {
            get { return (ushort)33; }
        }

        public ushort TemplateId
        {
            get { return (ushort)12; }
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
    
        public void WrapForDecode(BRARIVIA.Core.Sbe.DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            _buffer = buffer;
            _offset = offset;
            // The block length here comes from the caller, so Limit and Size follow the length
            // given by the incoming data; the field properties still use fixed offsets and do not
            // consult it.
            _actingBlockLength = actingBlockLength;
            _actingVersion = actingVersion;
            Limit = offset + _actingBlockLength;
        }

        public int Size
        {
            get
            {
                // Counts the bytes from the block start to Limit; right after a wrap at offset 8
                // with limit 41 this gives 33.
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
                // CheckLimit runs before _limit is assigned, so if that call throws, the previous
                // limit stays in place.
                _buffer.CheckLimit(value);
                _limit = value;
            }
        }

        /// <summary>
        /// Each long field reserves long.MinValue as its null marker, so the declared valid range
        /// begins one above it.
        /// </summary>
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
    

        public const long ContractIdNullValue = -9223372036854775808L;
        public const long ContractIdMinValue = -9223372036854775807L;
        public const long ContractIdMaxValue = 9223372036854775807L;
    
        public long ContractId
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
    

        public const long FromNullValue = -9223372036854775808L;
        public const long FromMinValue = -9223372036854775807L;
        public const long FromMaxValue = 9223372036854775807L;
    
        public long From
        {
            get
            {
                return _buffer.Int64GetLittleEndian(_offset + 16);
            }
            set
            {
                _buffer.Int64PutLittleEndian(_offset + 16, value);
            }
        }
    

        public const long ToNullValue = -9223372036854775808L;
        public const long ToMinValue = -9223372036854775807L;
        public const long ToMaxValue = 9223372036854775807L;
    
        public long To
        {
            get
            {
                return _buffer.Int64GetLittleEndian(_offset + 24);
            }
            set
            {
                _buffer.Int64PutLittleEndian(_offset + 24, value);
            }
        }
    

        public const sbyte IntervalNullValue = (sbyte)-128;
        public const sbyte IntervalMinValue = (sbyte)-127;
        public const sbyte IntervalMaxValue = (sbyte)127;
    
        public sbyte Interval
        {
            get
            {
                // Reads a single byte, so no byte order applies; offset 32 is the last byte of the
                // 33-byte block.
                return _buffer.Int8Get(_offset + 32);
            }
            set
            {
                _buffer.Int8Put(_offset + 32, value);
            }
        }
    }
}
