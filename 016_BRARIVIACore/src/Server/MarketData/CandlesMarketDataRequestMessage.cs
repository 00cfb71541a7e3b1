/*
 * Encodes and decodes a 62-byte block of request fields in place in a DirectBuffer: each property
 * reads or writes little-endian bytes at a fixed distance from _offset. A caller wraps a buffer
 * either for encoding, which uses this type's own block length, or for decoding, which takes the
 * block length and version the sender declared. Both set Limit, which checks the new end against
 * the buffer. The headerSize constructor allocates a buffer with room for a header in front of the
 * block. Each field has paired null, minimum and maximum constants, which the accessors do not
 * enforce.
 */
#pragma warning disable 1591

// ReSharper disable once CheckNamespace
namespace BRARIVIA.Core.Server.MarketData
{
    using BRARIVIA.Core.Sbe;

    public sealed class CandlesMarketDataRequestMessage : ISbeMessage
    {
        /// <summary>
        /// Sum of the field widths below: four 8-byte integers end at 32, one byte at 33, four
        /// 4-byte integers at 49, an 8-byte double at 57, a 4-byte integer at 61 and a final byte
        /// at 62.
        /// </summary>
        public const ushort Block_Length = (ushort)62;
        public const ushort Template_Id = (ushort)15;
        public const ushort Schema_Id = (ushort)1;
        public const ushort Schema_Version = (ushort)1;

        public const string Semantic_Type = "";

        private readonly CandlesMarketDataRequestMessage _parentMessage;
        private DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;

        public CandlesMarketDataRequestMessage()
        {
            _parentMessage = this;
        }

        public CandlesMarketDataRequestMessage(int headerSize) : this()
        {
            // The body starts at headerSize, so bytes 0 to headerSize-1 stay free for a header;
            // with headerSize 8 the buffer is 70 bytes and Limit becomes 70.
            WrapForEncode(new DirectBuffer(headerSize + 62), headerSize);
        }

        public ushort BlockLength => (ushort)62;

        public ushort TemplateId => (ushort)15;

        public ushort SchemaId => (ushort)1;

        public ushort SchemaVersion => (ushort)1;

        public string SemanticType => Semantic_Type;

        public DirectBuffer DirectBuffer => _buffer;

        public int Offset => _offset;

        /// <summary>
        /// Encoding always uses the fixed 62-byte block, so Limit is offset + 62; for example,
        /// offset 8 gives Limit 70 and Size 62.
        /// </summary>
        public void WrapForEncode(DirectBuffer buffer, int offset)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = BlockLength;
            _actingVersion = SchemaVersion;
            Limit = offset + _actingBlockLength;
        }

        /// <summary>
        /// Only Limit and Size follow actingBlockLength, while field offsets stay fixed; for
        /// example, offset 8 with actingBlockLength 70 gives Limit 78 and Size 70.
        /// </summary>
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
                // Measured from _offset, so a header in front of the block is not counted; after
                // WrapForEncode this is 62.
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
                // CheckLimit runs before the assignment, so _limit changes only after the buffer
                // has accepted the new end; both wrap methods rely on this to check offset plus
                // block length.
                _buffer.CheckLimit(value);
                _limit = value;
            }
        }

        /// <summary>
        /// Null is long.MinValue and the valid range starts one above it, so a real value never
        /// matches the null marker; the same pattern repeats for each signed field below.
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


        /// <summary>
        /// Unsigned byte fields use 255 as null, which leaves 0 to 254 as the valid range.
        /// </summary>
        public const byte CandleTypeNullValue = (byte)255;
        public const byte CandleTypeMinValue = (byte)0;
        public const byte CandleTypeMaxValue = (byte)254;

        public byte CandleType
        {
            get
            {
                return _buffer.Uint8Get(_offset + 32);
            }
            set
            {
                _buffer.Uint8Put(_offset + 32, value);
            }
        }


        public const int PeriodNullValue = -2147483648;
        public const int PeriodMinValue = -2147483647;
        public const int PeriodMaxValue = 2147483647;

        public int Period
        {
            get
            {
                // Offsets from 33 onward are not multiples of 4 or 8, because the block is packed
                // with no padding after the one-byte CandleType at 32.
                return _buffer.Int32GetLittleEndian(_offset + 33);
            }
            set
            {
                _buffer.Int32PutLittleEndian(_offset + 33, value);
            }
        }


        public const int ProveValueNullValue = -2147483648;
        public const int ProveValueMinValue = -2147483647;
        public const int ProveValueMaxValue = 2147483647;

        public int ProveValue
        {
            get
            {
                return _buffer.Int32GetLittleEndian(_offset + 37);
            }
            set
            {
                _buffer.Int32PutLittleEndian(_offset + 37, value);
            }
        }


        public const int TickTrendNullValue = -2147483648;
        public const int TickTrendMinValue = -2147483647;
        public const int TickTrendMaxValue = 2147483647;

        public int TickTrend
        {
            get
            {
                return _buffer.Int32GetLittleEndian(_offset + 41);
            }
            set
            {
                _buffer.Int32PutLittleEndian(_offset + 41, value);
            }
        }


        public const int TickReversalNullValue = -2147483648;
        public const int TickReversalMinValue = -2147483647;
        public const int TickReversalMaxValue = 2147483647;

        public int TickReversal
        {
            get
            {
                return _buffer.Int32GetLittleEndian(_offset + 45);
            }
            set
            {
                _buffer.Int32PutLittleEndian(_offset + 45, value);
            }
        }


        /// <summary>
        /// Null is NaN, and NaN never equals itself, so a null check needs double.IsNaN(Volume)
        /// rather than == VolumeNullValue; the minimum is the smallest positive subnormal double.
        /// </summary>
        public const double VolumeNullValue = double.NaN;
        public const double VolumeMinValue = 4.9E-324;
        public const double VolumeMaxValue = 1.7976931348623157E308;

        public double Volume
        {
            get
            {
                return _buffer.DoubleGetLittleEndian(_offset + 49);
            }
            set
            {
                _buffer.DoublePutLittleEndian(_offset + 49, value);
            }
        }


        public const int ScaleNullValue = -2147483648;
        public const int ScaleMinValue = -2147483647;
        public const int ScaleMaxValue = 2147483647;

        public int Scale
        {
            get
            {
                return _buffer.Int32GetLittleEndian(_offset + 57);
            }
            set
            {
                _buffer.Int32PutLittleEndian(_offset + 57, value);
            }
        }


        public const byte ScaleByLowerNullValue = (byte)255;
        public const byte ScaleByLowerMinValue = (byte)0;
        public const byte ScaleByLowerMaxValue = (byte)254;

        public byte ScaleByLower
        {
            get
            {
                // Last byte of the block: offset 61 plus one byte ends at 62, matching
                // Block_Length.
                return _buffer.Uint8Get(_offset + 61);
            }
            set
            {
                _buffer.Uint8Put(_offset + 61, value);
            }
        }

    }
}
#pragma warning restore 1591
