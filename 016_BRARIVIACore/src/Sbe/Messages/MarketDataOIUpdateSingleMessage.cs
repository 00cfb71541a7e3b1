/*
 * Reads and writes a 51-byte block of little-endian values in place in a DirectBuffer. The fields
 * are a contract id, an unsigned time, price and volume, a type byte, a trade id, a side byte, an
 * ecn byte and an OI value. As with MarketDataMessage, WrapForEncode or WrapForDecode must run, or
 * the headerSize constructor be used, before any accessor, since each one works at _offset plus a
 * fixed position in _buffer. The NullValue, MinValue and MaxValue constants describe each field's
 * range, but the accessors never apply them.
 */
using System;
using Org.SbeTool.Sbe.Dll;

namespace BRARIVIA.Core.Sbe.Messages
{
    public sealed class MarketDataOIUpdateSingleMessage : ISbeMessage
    {
        /// <summary>
        /// Sum of the field widths: 8 ContractId + 8 Time + 8 Price + 8 Volume + 1 Type + 8 TradeId
        /// + 1 Side + 1 Ecn + 8 OI = 51.
        /// </summary>
        public const ushort Block_Length = 51;
        public const ushort Template_Id = 33;
        public const ushort Schema_Id = 1;
        public const ushort Schema_Version = 5;
        public const string Semantic_Type = "";


        private readonly MarketDataOIUpdateSingleMessage _parentMessage;
        private DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;


        /// <summary>
        /// The signed 64-bit fields use long.MinValue as null, so their valid range starts one
        /// above it.
        /// </summary>
        public const long ContractIdNullValue = -9223372036854775808L;
        
        public const long ContractIdMinValue = -9223372036854775807L;
        
        public const long ContractIdMaxValue = 9223372036854775807L;

        /// <summary>
        /// Time is unsigned, so its null marker is the largest ulong and the valid range stops one
        /// below it.
        /// </summary>
        public const ulong TimeNullValue = 18446744073709551615UL;
        
        public const ulong TimeMinValue = 0UL;
        
        public const ulong TimeMaxValue = 18446744073709551614UL;

        /// <summary>
        /// Floating-point fields use NaN as the null marker. Because NaN never equals itself, a
        /// null check has to use double.IsNaN rather than ==.
        /// </summary>
        public const double PriceNullValue = Double.NaN;
        
        public const double PriceMinValue = 4.9E-324;
        
        public const double PriceMaxValue = 1.7976931348623157E308;

        public const double VolumeNullValue = Double.NaN;
        
        public const double VolumeMinValue = 4.9E-324;

        public const double VolumeMaxValue = 1.7976931348623157E308;

        public const long TradeIdNullValue = -9223372036854775808L;
        
        public const long TradeIdMinValue = -9223372036854775807L;
        
        public const long TradeIdMaxValue = 9223372036854775807L;

        /// <summary>
        /// A single byte reserves 255 as null, leaving 0 to 254 as valid Ecn values.
        /// </summary>
        public const byte EcnNullValue = (byte)255;
        
        public const byte EcnMinValue = (byte)0;
        
        public const byte EcnMaxValue = (byte)254;

        public const double OINullValue = Double.NaN;
        
        public const double OIMinValue = 4.9E-324;
        
        public const double OIMaxValue = 1.7976931348623157E308;

        public MarketDataOIUpdateSingleMessage()
        {
            _parentMessage = this;
        }

        /// <summary>
        /// Example: headerSize 8 allocates 59 bytes and wraps at offset 8, giving Limit 59 and Size
        /// 51.
        /// </summary>
        public MarketDataOIUpdateSingleMessage(
            int headerSize) : this()
        {
            WrapForEncode(new DirectBuffer(headerSize + Block_Length), headerSize);
        }

        public ushort BlockLength
        {
            get { return Block_Length; }
        }

        public ushort TemplateId
        {
            get { return Template_Id; }
        }

        public ushort SchemaId
        {
            get { return Schema_Id; }
        }

        public ushort SchemaVersion
        {
            get { return Schema_Version; }
        }
        
        public string SemanticType
        {
            get { return Semantic_Type; }
        }

        public DirectBuffer DirectBuffer
        {
            get { return _buffer; }
        }

        public int Offset
        {
            get { return _offset; }
        }

        /// <summary>
        /// Encode side: the block length and version come from this class's constants, so Limit is
        /// always offset plus 51.
        /// </summary>
        public void WrapForEncode(
            DirectBuffer buffer,
            int offset)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = Block_Length;
            _actingVersion = Schema_Version;
            Limit = offset + _actingBlockLength;
        }

        /// <summary>
        /// Decode side: actingBlockLength comes from the caller, so Limit and Size follow the
        /// received block length while the accessors keep their fixed positions.
        /// </summary>
        public void WrapForDecode(
            DirectBuffer buffer,
            int offset,
            int actingBlockLength,
            int actingVersion)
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
                return _limit - _offset;
            }
        }

        /// <summary>
        /// Setting Limit is checked against the buffer before it is stored, so both wrap methods
        /// fail on a buffer too short for offset plus block length.
        /// </summary>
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




        public long ContractId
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
        /// Bytes 8 to 15, read and written as an unsigned 64-bit value, so TimeNullValue
        /// round-trips unchanged.
        /// </summary>
        public ulong Time
        {
            get
            {
                return _buffer.Uint64GetLittleEndian(_offset + 8);
            }
            set
            {
                _buffer.Uint64PutLittleEndian(_offset + 8, value);
            }
        }

        public double Price
        {
            get
            {
                return _buffer.DoubleGetLittleEndian(_offset + 16);
            }
            set
            {
                _buffer.DoublePutLittleEndian(_offset + 16, value);
            }
        }

        public double Volume
        {
            get
            {
                return _buffer.DoubleGetLittleEndian(_offset + 24);
            }
            set
            {
                _buffer.DoublePutLittleEndian(_offset + 24, value);
            }
        }
        
        /// <summary>
        /// One raw byte at position 32. The cast does not validate it, so unknown bytes come back
        /// as unnamed enum values.
        /// </summary>
        public SbeMarketDataTypes Type
        {
            get
            {
                return (SbeMarketDataTypes)_buffer.Uint8Get(_offset + 32);
            }
            set
            {
                _buffer.Uint8Put(_offset + 32, (byte)value);
            }
        }
        
        /// <summary>
        /// From here the fields are no longer 8-byte aligned: TradeId spans bytes 33 to 40, right
        /// after the one-byte Type.
        /// </summary>
        public long TradeId
        {
            get
            {
                return _buffer.Int64GetLittleEndian(_offset + 33);
            }
            set
            {
                _buffer.Int64PutLittleEndian(_offset + 33, value);
            }
        }
        
        /// <summary>
        /// Byte 41, cast to the enum without a range check, in the same way as Type.
        /// </summary>
        public SbeSides Side
        {
            get
            {
                return (SbeSides)_buffer.Uint8Get(_offset + 41);
            }
            set
            {
                _buffer.Uint8Put(_offset + 41, (byte)value);
            }
        }
        
        /// <summary>
        /// Plain byte at 42, so a stored EcnNullValue of 255 is returned as is.
        /// </summary>
        public byte Ecn
        {
            get
            {
                return _buffer.Uint8Get(_offset + 42);
            }
            set
            {
                _buffer.Uint8Put(_offset + 42, value);
            }
        }

        /// <summary>
        /// Last field, bytes 43 to 50, ending exactly at Block_Length 51, so adding a field means
        /// raising Block_Length too.
        /// </summary>
        public double OI
        {
            get
            {
                return _buffer.DoubleGetLittleEndian(_offset + 43);
            }
            set
            {
                _buffer.DoublePutLittleEndian(_offset + 43, value);
            }
        }
        
    }
}
