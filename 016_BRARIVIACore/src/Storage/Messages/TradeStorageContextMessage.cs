/*
 * Reads and writes a 32-byte block of four little-endian 8-byte values in place inside a
 * DirectBuffer. TickSize and LotSize are doubles at offsets 0 and 8; LastTime and LastId are longs
 * at 16 and 24. As with the trade record, WrapForEncode or WrapForDecode sets the buffer, offset
 * and Limit, and only after a wrap do the properties have a buffer to read from. Block_Length,
 * Limit and Size together describe the span of bytes that one instance covers.
 */
namespace BRARIVIA.Core.Storage.Messages
{
    public sealed class TradeStorageContextMessage : BRARIVIA.Core.Sbe.ISbeMessage
    {
        /// <summary>
        /// There are four 8-byte fields, so 4 × 8 = 32 bytes, and no field needs padding.
        /// </summary>
        public const ushort Block_Length = (ushort)32;
        public const ushort Template_Id = (ushort)92;
        public const ushort Schema_Id = (ushort)1;
        public const ushort Schema_Version = (ushort)1;
        public const string Semantic_Type = "";
        private readonly BRARIVIA.Core.Storage.Messages.TradeStorageContextMessage _parentMessage;
        private BRARIVIA.Core.Sbe.DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;

        public TradeStorageContextMessage()
        {
            this._parentMessage = this;
        }

        /// <summary>
        /// Leaves headerSize bytes free before the body: headerSize 8 gives a 40-byte buffer, with
        /// the body at bytes 8 to 39 and Limit at 40.
        /// </summary>
        public TradeStorageContextMessage(int headerSize) : this()
        {
            WrapForEncode(new BRARIVIA.Core.Sbe.DirectBuffer(headerSize + Block_Length), headerSize);
        }

        public ushort BlockLength
        {
            get
            {
                return (ushort)32;
            }
        }

        public ushort TemplateId
        {
            get
            {
                return (ushort)92;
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

        public BRARIVIA.Core.Sbe.DirectBuffer DirectBuffer
        {
            get
            {
                return this._buffer;
            }
        }

        public int Offset
        {
            get
            {
                return this._offset;
            }
        }

        public void WrapForEncode(BRARIVIA.Core.Sbe.DirectBuffer buffer, int offset)
        {
            this._buffer = buffer;
            this._offset = offset;
            this._actingBlockLength = BlockLength;
            this._actingVersion = SchemaVersion;
            // Because the acting block length is this class's own 32, Size right after this call
            // is exactly 32.
            Limit = offset + _actingBlockLength;
        }

        /// <summary>
        /// When actingBlockLength is not 32, Limit and Size follow the caller's value while the
        /// four fields stay at their fixed offsets.
        /// </summary>
        public void WrapForDecode(BRARIVIA.Core.Sbe.DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            this._buffer = buffer;
            this._offset = offset;
            this._actingBlockLength = actingBlockLength;
            this._actingVersion = actingVersion;
            Limit = offset + _actingBlockLength;
        }

        public int Size
        {
            get
            {
                return this._limit - this._offset;
            }
        }

        public int Limit
        {
            get
            {
                return this._limit;
            }

            // The buffer's CheckLimit sees every new limit, including the one each wrap method
            // sets.
            set
            {
                _buffer.CheckLimit(value);
                this._limit = value;
            }
        }

        /// <summary>
        /// NaN marks a missing double. Because NaN never equals itself, callers must test for it
        /// with double.IsNaN rather than ==.
        /// </summary>
        public const double TickSizeNullValue = double.NaN;
        /// <summary>
        /// The minimum is the smallest positive double, so zero and negative values fall outside
        /// the declared range.
        /// </summary>
        public const double TickSizeMinValue = 4.9E-324D;
        public const double TickSizeMaxValue = 1.7976931348623157E308D;
        public double TickSize
        {
            get
            {
                return _buffer.DoubleGetLittleEndian(_offset + (0));
            }

            set
            {
                _buffer.DoublePutLittleEndian(_offset + (0), value);
            }
        }

        public const double LotSizeNullValue = double.NaN;
        public const double LotSizeMinValue = 4.9E-324D;
        public const double LotSizeMaxValue = 1.7976931348623157E308D;
        public double LotSize
        {
            get
            {
                return _buffer.DoubleGetLittleEndian(_offset + (8));
            }

            set
            {
                _buffer.DoublePutLittleEndian(_offset + (8), value);
            }
        }

        /// <summary>
        /// long.MinValue is the null sentinel for both LastTime and LastId. The getters return it
        /// unchanged, so a caller has to compare the result against the NullValue constant.
        /// </summary>
        public const long LastTimeNullValue = -9223372036854775808L;
        public const long LastTimeMinValue = -9223372036854775807L;
        public const long LastTimeMaxValue = 9223372036854775807L;
        public long LastTime
        {
            get
            {
                return _buffer.Int64GetLittleEndian(_offset + (16));
            }

            set
            {
                _buffer.Int64PutLittleEndian(_offset + (16), value);
            }
        }

        public const long LastIdNullValue = -9223372036854775808L;
        public const long LastIdMinValue = -9223372036854775807L;
        public const long LastIdMaxValue = 9223372036854775807L;
        /// <summary>
        /// LastId occupies the final eight bytes, from 24 to 31, so it ends exactly at
        /// Block_Length.
        /// </summary>
        public long LastId
        {
            get
            {
                return _buffer.Int64GetLittleEndian(_offset + (24));
            }

            set
            {
                _buffer.Int64PutLittleEndian(_offset + (24), value);
            }
        }
    }
}
