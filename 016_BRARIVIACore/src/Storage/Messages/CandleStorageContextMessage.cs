/*
 * Reads and writes a 24-byte context record in place inside a DirectBuffer: two doubles and one
 * long, stored little-endian at fixed positions from the wrapped offset. As with the other message
 * types, an instance must be bound with WrapForEncode or WrapForDecode before its fields are used,
 * and it can then be rewrapped over other buffers. Limit marks the end of the bound block and Size
 * is the distance from Offset to it.
 */
using BRARIVIA.Core.Sbe;

namespace BRARIVIA.Core.Storage.Messages
{
    public sealed class CandleStorageContextMessage
        : ISbeMessage
    {
        /// <summary>
        /// Two 8-byte doubles at 0 and 8 and one 8-byte long at 16 make up the 24-byte block.
        /// </summary>
        public const ushort Block_Length = (ushort)24;
        public const ushort Template_Id = (ushort)91;
        public const ushort Schema_Id = (ushort)1;
        public const ushort Schema_Version = (ushort)1;
        public const string Semantic_Type = "";

        private readonly CandleStorageContextMessage _parentMessage;
        private DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;

        public CandleStorageContextMessage()
        {
            _parentMessage = this;
        }

        /// <summary>
        /// Allocates headerSize + 24 bytes and encodes at headerSize; with headerSize 8 the buffer
        /// is 32 bytes, Limit is 32 and Size is 24.
        /// </summary>
        public CandleStorageContextMessage(int headerSize) : this()
        {
            WrapForEncode(new DirectBuffer(headerSize + Block_Length), headerSize);
        }

        public ushort BlockLength
        {
            get
            {
                return (ushort)24;
            }
        }

        public ushort TemplateId
        {
            get
            {
                return (ushort)91;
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
        /// Binds for writing with this type's own length and version, so Limit becomes offset + 24.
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
        /// Binds for reading with a caller-supplied block length and version; Limit becomes offset
        /// + actingBlockLength, while the fields stay at their fixed positions.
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
                // The check runs before the store, so a rejected value leaves _limit unchanged.
                _buffer.CheckLimit(value);
                _limit = value;
            }
        }


        /// <summary>
        /// NaN marks null, and because NaN never equals itself, a null check needs double.IsNaN
        /// rather than ==; the minimum is the smallest positive subnormal double.
        /// </summary>
        public const double TickSizeNullValue = double.NaN;
        public const double TickSizeMinValue = 4.9E-324D;
        public const double TickSizeMaxValue = 1.7976931348623157E308D;

        public double TickSize
        {
            get
            {
                return _buffer.DoubleGetLittleEndian(_offset);
            }

            set
            {
                _buffer.DoublePutLittleEndian(_offset, value);
            }
        }


        public const double LotSizeNullValue = double.NaN;
        public const double LotSizeMinValue = 4.9E-324D;
        public const double LotSizeMaxValue = 1.7976931348623157E308D;

        public double LotSize
        {
            get
            {
                return _buffer.DoubleGetLittleEndian(_offset + 8);
            }

            set
            {
                _buffer.DoublePutLittleEndian(_offset + 8, value);
            }
        }


        public const long LastTimeNullValue = -9223372036854775808L;
        public const long LastTimeMinValue = -9223372036854775807L;
        public const long LastTimeMaxValue = 9223372036854775807L;

        /// <summary>
        /// LastTime sits at offset 16, right after the two doubles, and uses the most negative long
        /// as its null marker.
        /// </summary>
        public long LastTime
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

    }
}
