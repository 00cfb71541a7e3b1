/*
 * Reads and writes one fixed 52-byte candle record in place inside a DirectBuffer, using
 * little-endian values at fixed byte positions instead of copying them into fields. A caller first
 * binds an instance to a buffer and offset with WrapForEncode or WrapForDecode, then uses the
 * field properties. Each property computes its position as _offset plus a constant, so one
 * instance can be rewrapped over many records in turn. Limit marks the end of the bound block and
 * Size is Limit minus Offset. Each field comes with null, min and max constants, but the getters
 * return the raw stored value without comparing against them.
 */
using BRARIVIA.Core.Sbe;
namespace BRARIVIA.Core.Storage.Messages
{
    public sealed class CandleMessage
        : ISbeMessage
    {
        /// <summary>
        /// The block is the sum of the field widths: two 8-byte times at 0 and 8, then nine 4-byte
        /// values from 16 through 48, ending at byte 52.
        /// </summary>
        public const ushort Block_Length = (ushort)52;
        public const ushort Template_Id = (ushort)120;
        public const ushort Schema_Id = (ushort)1;
        public const ushort Schema_Version = (ushort)1;
        public const string Semantic_Type = "";

        /// <summary>
        /// Refers to this same instance; it is set once in the parameterless constructor and never
        /// reassigned.
        /// </summary>
        private readonly CandleMessage _parentMessage;
        private DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;

        public CandleMessage()
        {
            _parentMessage = this;
        }

        /// <summary>
        /// Allocates headerSize + 52 bytes and encodes at headerSize, leaving the leading bytes
        /// free for a header; with headerSize 8 the buffer is 60 bytes, Limit is 60 and Size is 52.
        /// </summary>
        public CandleMessage(int headerSize) : this()
        {
            WrapForEncode(new DirectBuffer(headerSize + Block_Length), headerSize);
        }

        public ushort BlockLength
        {
            get
            {
                return (ushort)52;
            }
        }

        public ushort TemplateId
        {
            get
            {
                return (ushort)120;
            }
        }

        public ushort SchemaId
        {
            get
            {
                return (ushort)1;
            }
        }

        public ushort SchemaVersion
        {
            get
            {
                return (ushort)1;
            }
        }

        public string SemanticType
        {
            get
            {
                return "";
            }
        }

        public DirectBuffer DirectBuffer
        {
            get
            {
                return _buffer;
            }
        }

        public int Offset
        {
            get
            {
                return _offset;
            }
        }

        /// <summary>
        /// Binds for writing using this type's own block length and version, so Limit becomes
        /// offset + 52; call this before setting any field.
        /// </summary>
        public void WrapForEncode(DirectBuffer buffer, int offset)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = (int) BlockLength;
            _actingVersion = (int) SchemaVersion;
            Limit = offset + _actingBlockLength;
        }

        /// <summary>
        /// Binds for reading with a block length and version chosen by the caller rather than the
        /// constants; with offset 0 and actingBlockLength 60, Limit is 60 and Size is 60, while the
        /// field getters still read only the first 52 bytes.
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
                // The check runs before the store, so if CheckLimit rejects the value, _limit
                // keeps its previous value.
                _buffer.CheckLimit(value);
                _limit = value;
            }
        }


        /// <summary>
        /// The most negative long is reserved as the null marker, which is why the minimum starts
        /// one above it; compare against OpenTimeNullValue yourself, since the getter does not.
        /// </summary>
        public const long OpenTimeNullValue = -9223372036854775808L;
        public const long OpenTimeMinValue = -9223372036854775807L;
        public const long OpenTimeMaxValue = 9223372036854775807L;

        public long OpenTime
        {
            get
            {
                return _buffer.Int64GetLittleEndian(_offset);
            }

            set
            {
                _buffer.Int64PutLittleEndian(_offset, value);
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
        /// For the unsigned fields the all-ones value 4294967295 is the null marker, so the maximum
        /// stops one below it.
        /// </summary>
        public const uint OpenPriceNullValue = 4294967295;
        public const uint OpenPriceMinValue = 0;
        public const uint OpenPriceMaxValue = 4294967294;

        public uint OpenPrice
        {
            get
            {
                return _buffer.Uint32GetLittleEndian(_offset + 16);
            }

            set
            {
                _buffer.Uint32PutLittleEndian(_offset + 16, value);
            }
        }


        public const uint HighPriceNullValue = 4294967295;
        public const uint HighPriceMinValue = 0;
        public const uint HighPriceMaxValue = 4294967294;

        public uint HighPrice
        {
            get
            {
                return _buffer.Uint32GetLittleEndian(_offset + 20);
            }

            set
            {
                _buffer.Uint32PutLittleEndian(_offset + 20, value);
            }
        }


        public const uint LowPriceNullValue = 4294967295;
        public const uint LowPriceMinValue = 0;
        public const uint LowPriceMaxValue = 4294967294;

        public uint LowPrice
        {
            get
            {
                return _buffer.Uint32GetLittleEndian(_offset + 24);
            }

            set
            {
                _buffer.Uint32PutLittleEndian(_offset + 24, value);
            }
        }


        public const uint ClosePriceNullValue = 4294967295;
        public const uint ClosePriceMinValue = 0;
        public const uint ClosePriceMaxValue = 4294967294;

        public uint ClosePrice
        {
            get
            {
                return _buffer.Uint32GetLittleEndian(_offset + 28);
            }

            set
            {
                _buffer.Uint32PutLittleEndian(_offset + 28, value);
            }
        }


        public const uint VolumeNullValue = 4294967295;
        public const uint VolumeMinValue = 0;
        public const uint VolumeMaxValue = 4294967294;

        public uint Volume
        {
            get
            {
                return _buffer.Uint32GetLittleEndian(_offset + 32);
            }

            set
            {
                _buffer.Uint32PutLittleEndian(_offset + 32, value);
            }
        }


        /// <summary>
        /// Ticks is the only signed 32-bit field; like the long fields it reserves the most
        /// negative value as null.
        /// </summary>
        public const int TicksNullValue = -2147483648;
        public const int TicksMinValue = -2147483647;
        public const int TicksMaxValue = 2147483647;

        public int Ticks
        {
            get
            {
                return _buffer.Int32GetLittleEndian(_offset + 36);
            }

            set
            {
                _buffer.Int32PutLittleEndian(_offset + 36, value);
            }
        }


        public const uint OpenInterestNullValue = 4294967295;
        public const uint OpenInterestMinValue = 0;
        public const uint OpenInterestMaxValue = 4294967294;

        public uint OpenInterest
        {
            get
            {
                return _buffer.Uint32GetLittleEndian(_offset + 40);
            }

            set
            {
                _buffer.Uint32PutLittleEndian(_offset + 40, value);
            }
        }


        public const uint MinOpenInterestNullValue = 4294967295;
        public const uint MinOpenInterestMinValue = 0;
        public const uint MinOpenInterestMaxValue = 4294967294;

        public uint MinOpenInterest
        {
            get
            {
                return _buffer.Uint32GetLittleEndian(_offset + 44);
            }

            set
            {
                _buffer.Uint32PutLittleEndian(_offset + 44, value);
            }
        }


        public const uint MaxOpenInterestNullValue = 4294967295;
        public const uint MaxOpenInterestMinValue = 0;
        public const uint MaxOpenInterestMaxValue = 4294967294;

        /// <summary>
        /// Offset 48 is the last 4-byte slot, so this field ends exactly at byte 52, the block
        /// length.
        /// </summary>
        public uint MaxOpenInterest
        {
            get
            {
                uint fieldValue = _buffer.Uint32GetLittleEndian(_offset + 48);

                return fieldValue;
            }

            set
            {
                _buffer.Uint32PutLittleEndian(_offset + 48, value);
            }
        }

    }
}
