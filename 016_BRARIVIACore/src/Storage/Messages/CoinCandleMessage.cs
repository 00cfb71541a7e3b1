/*
 * Reads and writes one fixed 60-byte candle block in place in a DirectBuffer, with no repeating
 * group. OpenTime and CloseTime are little-endian Int64 values at offsets 0 and 8. OpenPrice,
 * HighPrice, LowPrice, ClosePrice and Volume are UInt64 values at 16, 24, 32, 40 and 48, and Ticks
 * is an Int32 at 56. Either wrap method sets Limit to the end of the block, and because nothing
 * moves it further, Size equals the acting block length.
 */
#pragma warning disable 1591

namespace BRARIVIA.Core.Storage.Messages
{
    using BRARIVIA.Core.Sbe;
    
    public sealed class CoinCandleMessage : ISbeMessage
    {
        /// <summary>
        /// 60 bytes is seven 8-byte fields plus the 4-byte Ticks.
        /// </summary>
        public const ushort Block_Length = 60;
        public const ushort Template_Id = 122;
        public const ushort Schema_Id = 1;
        public const ushort Schema_Version = 1;
        public const string Semantic_Type = "";

        /// <summary>
        /// Set to this instance. No group exists in this message, so it is not passed anywhere.
        /// </summary>
        private readonly CoinCandleMessage _parentMessage;
        private BRARIVIA.Core.Sbe.DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;
        
        /// <summary>
        /// Each field reserves its type's extreme value as a null marker. The signed fields use
        /// MinValue and the unsigned fields use MaxValue, so valid ranges stop one short of it.
        /// </summary>
        public const long OpenTimeNullValue = -9223372036854775808L;
        public const long OpenTimeMinValue = -9223372036854775807L;
        public const long OpenTimeMaxValue = 9223372036854775807L;
        
        public const long CloseTimeNullValue = -9223372036854775808L;
        public const long CloseTimeMinValue = -9223372036854775807L;
        public const long CloseTimeMaxValue = 9223372036854775807L;
        
        public const ulong OpenPriceNullValue = 18446744073709551615UL;
        public const ulong OpenPriceMinValue = 0UL;
        public const ulong OpenPriceMaxValue = 18446744073709551614UL;
        
        public const ulong HighPriceNullValue = 18446744073709551615UL;
        public const ulong HighPriceMinValue = 0UL;
        public const ulong HighPriceMaxValue = 18446744073709551614UL;
        
        public const ulong LowPriceNullValue = 18446744073709551615UL;
        public const ulong LowPriceMinValue = 0UL;
        public const ulong LowPriceMaxValue = 18446744073709551614UL;
        
        public const ulong ClosePriceNullValue = 18446744073709551615UL;
        public const ulong ClosePriceMinValue = 0UL;
        public const ulong ClosePriceMaxValue = 18446744073709551614UL;
        
        public const ulong VolumeNullValue = 18446744073709551615UL;
        public const ulong VolumeMinValue = 0UL;
        public const ulong VolumeMaxValue = 18446744073709551614UL;
        
        /// <summary>
        /// int.MinValue marks a missing Ticks value.
        /// </summary>
        public const int TicksNullValue = -2147483648;
        public const int TicksMinValue = -2147483647;
        public const int TicksMaxValue = 2147483647;

        public CoinCandleMessage()
        {
            this._parentMessage = this;
        }

        /// <summary>
        /// Allocates room for the header plus the 60-byte block and wraps just after the header.
        /// The first headerSize bytes are left for a header written separately.
        /// </summary>
        public CoinCandleMessage(int headerSize) : this()
        {
            this.WrapForEncode(new BRARIVIA.Core.Sbe.DirectBuffer(headerSize + 60), headerSize);
        }

        public ushort BlockLength => (ushort)60;
        public ushort TemplateId => (ushort)122;
        public ushort SchemaId => (ushort)1;
        public ushort SchemaVersion => (ushort)1;
        public string SemanticType => "";

        public BRARIVIA.Core.Sbe.DirectBuffer DirectBuffer => _buffer;

        public int Offset => _offset;
        
        /// <summary>
        /// With offset 8, Limit becomes 68, marking the end of the encoded block.
        /// </summary>
        public void WrapForEncode(BRARIVIA.Core.Sbe.DirectBuffer buffer, int offset)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = BlockLength;
            _actingVersion = SchemaVersion;
            Limit = offset + _actingBlockLength;
        }

        /// <summary>
        /// Limit follows the caller's block length, but every field is still read at its fixed
        /// position inside the first 60 bytes.
        /// </summary>
        public void WrapForDecode(
            BRARIVIA.Core.Sbe.DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = actingBlockLength;
            _actingVersion = actingVersion;
            Limit = offset + _actingBlockLength;
        }

        /// <summary>
        /// With a caller-supplied block length of 60, Size is 60 regardless of the offset.
        /// </summary>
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

            // Every new Limit goes through the buffer's CheckLimit before it is stored.
            set
            {
                _buffer.CheckLimit(value);
                _limit = value;
            }
        }
        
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
        
        /// <summary>
        /// Sits directly after OpenTime; the two timestamps share one encoding and one null marker.
        /// </summary>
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
        /// The four prices are stored as raw unsigned integers, and any scaling is left to callers.
        /// </summary>
        public ulong OpenPrice
        {
            get
            {
                return _buffer.Uint64GetLittleEndian(_offset + 16);
            }
            set
            {
                _buffer.Uint64PutLittleEndian(_offset + 16, value);
            }
        }
        
        public ulong HighPrice
        {
            get
            {
                return _buffer.Uint64GetLittleEndian(_offset + 24);
            }
            set
            {
                _buffer.Uint64PutLittleEndian(_offset + 24, value);
            }
        }
        
        public ulong LowPrice
        {
            get
            {
                return _buffer.Uint64GetLittleEndian(_offset + 32);
            }
            set
            {
                _buffer.Uint64PutLittleEndian(_offset + 32, value);
            }
        }
        
        public ulong ClosePrice
        {
            get
            {
                return _buffer.Uint64GetLittleEndian(_offset + 40);
            }
            set
            {
                _buffer.Uint64PutLittleEndian(_offset + 40, value);
            }
        }
        
        public ulong Volume
        {
            get
            {
                return _buffer.Uint64GetLittleEndian(_offset + 48);
            }
            set
            {
                _buffer.Uint64PutLittleEndian(_offset + 48, value);
            }
        }
        
        /// <summary>
        /// Occupies bytes 56 to 59, the last field, which ends exactly at the 60-byte block length.
        /// </summary>
        public int Ticks
        {
            get
            {
                return _buffer.Int32GetLittleEndian(_offset + 56);
            }
            set
            {
                _buffer.Int32PutLittleEndian(_offset + 56, value);
            }
        }
    }
}
