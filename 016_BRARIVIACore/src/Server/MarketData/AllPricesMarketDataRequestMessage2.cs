/*
 * Reads and writes a fixed 34-byte block of six signed fields in place in a DirectBuffer, using
 * template id 18. Its first 33 bytes follow the same layout as AllPricesMarketDataRequestMessage:
 * four little-endian longs at offsets 0, 8, 16 and 24, then the sbyte Interval at 32, and a second
 * sbyte, ContinuousProfileSource, is added at offset 33. Callers wrap a buffer first, with
 * WrapForEncode when writing or WrapForDecode when reading, and only then use the field
 * properties, since all of them index from the stored buffer and offset. Limit is kept one byte
 * past the block and is validated by the buffer each time it is set.
 */
using BRARIVIA.Core.Server.MarketData;
using BRARIVIA.Core.Sbe;

namespace BRARIVIA.Core.Server.MarketData
{
    public sealed class AllPricesMarketDataRequestMessage2 : BRARIVIA.Core.Sbe.ISbeMessage
    {
        /// <summary>
        /// The extra one-byte field makes this 33 + 1 = 34, so ContinuousProfileSource at offset 33
        /// is the block's last byte.
        /// </summary>
        public const ushort Block_Length = (ushort)34;
        public const ushort Template_Id = (ushort)18;
        public const ushort Schema_Id = (ushort)1;
        public const ushort Schema_Version = (ushort)1;
        public const string Semantic_Type = "";

        private readonly AllPricesMarketDataRequestMessage2 _parentMessage;
        private BRARIVIA.Core.Sbe.DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;
    
        public AllPricesMarketDataRequestMessage2()
        {
            _parentMessage = this;
        }

        /// <summary>
        /// With headerSize 0 the new buffer is exactly 34 bytes, fields start at 0 and Limit is 34;
        /// a larger headerSize shifts every field by that many bytes.
        /// </summary>
        public AllPricesMarketDataRequestMessage2(int headerSize)
            : this()
        {
            WrapForEncode(new BRARIVIA.Core.Sbe.DirectBuffer(headerSize + Block_Length), headerSize);
        }

        public ushort BlockLength
        {
            get { return (ushort)34; }
        }

        public ushort TemplateId
        {
            get { return (ushort)18; }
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
            // Encoding fixes the acting length to 34 and the version to 1, whatever a previous
            // decode wrap stored.
            _actingBlockLength = BlockLength;
            _actingVersion = SchemaVersion;
            Limit = offset + _actingBlockLength;
        }
    
        public void WrapForDecode(BRARIVIA.Core.Sbe.DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            _buffer = buffer;
            _offset = offset;
            // A caller-supplied block length can differ from 34, changing Limit and Size, while
            // the fixed field offsets below stay the same.
            _actingBlockLength = actingBlockLength;
            _actingVersion = actingVersion;
            Limit = offset + _actingBlockLength;
        }

        public int Size
        {
            get
            {
                // For a wrap at offset 10 with acting length 34, Limit is 44 and this returns 34.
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
                // The buffer checks the new limit before _limit is assigned, so an exception there
                // leaves the old value.
                _buffer.CheckLimit(value);
                _limit = value;
            }
        }

        /// <summary>
        /// long.MinValue is kept as the null marker, so valid request ids run from
        /// -9223372036854775807 upward.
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
                // To occupies bytes 24 to 31, directly after From at 16 to 23, leaving byte 32 for
                // Interval.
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
                return _buffer.Int8Get(_offset + 32);
            }
            set
            {
                _buffer.Int8Put(_offset + 32, value);
            }
        }
    

        /// <summary>
        /// Follows the same sbyte scheme as Interval: -128 marks null and -127 to 127 are valid
        /// values.
        /// </summary>
        public const sbyte ContinuousProfileSourceNullValue = (sbyte)-128;
        public const sbyte ContinuousProfileSourceMinValue = (sbyte)-127;
        public const sbyte ContinuousProfileSourceMaxValue = (sbyte)127;
    
        public sbyte ContinuousProfileSource
        {
            get
            {
                // Reads one byte at offset 33, right after Interval, so the two sbytes are packed
                // with no gap.
                return _buffer.Int8Get(_offset + 33);
            }
            set
            {
                _buffer.Int8Put(_offset + 33, value);
            }
        }
    }
}
