/*
 * Reads and writes a 24-byte block in a DirectBuffer as three 8-byte little-endian fields:
 * TickSize at 0, LotSize at 8 and LastTime at 16. It uses the same wrap-then-access pattern as
 * MarketDepthMessage. A wrap method sets the buffer, the offset and Limit, and every property then
 * reads or writes the buffer directly.
 */
using BRARIVIA.Core.Sbe;
namespace BRARIVIA.Core.Storage.Messages
{
        public sealed class MarketDepthStorageContextMessage : ISbeMessage
    {
        /// <summary>
        /// The three 8-byte fields give 8 + 8 + 8 = 24.
        /// </summary>
        public const ushort Block_Length = (ushort)24;
        public const ushort Template_Id = (ushort)93;
        public const ushort Schema_Id = (ushort)1;
        public const ushort Schema_Version = (ushort)1;
        public const string Semantic_Type = "";

        private readonly MarketDepthStorageContextMessage _parentMessage;
        private DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;

        public MarketDepthStorageContextMessage()
        {
            this._parentMessage = this;
        }

        public MarketDepthStorageContextMessage(int headerSize) : this()
        {
            // Sizes the buffer as headerSize + 24 and wraps at headerSize; with headerSize 0 the
            // block fills the whole buffer and Limit is 24.
            WrapForEncode(new DirectBuffer(headerSize + 24), headerSize);
        }

        public ushort BlockLength  => (ushort) 24;
        public ushort TemplateId  => (ushort) 93;
        public ushort SchemaId  => (ushort) 1;
        public ushort SchemaVersion  => (ushort) 1;
        public string SemanticType  => "";
        public DirectBuffer DirectBuffer  => this._buffer;
        public int Offset  => this._offset;

        public void WrapForEncode(DirectBuffer buffer, int offset)
        {
            this._buffer = buffer;
            this._offset = offset;
            this._actingBlockLength = BlockLength ;
            this._actingVersion = SchemaVersion ;
            this.Limit = offset + this._actingBlockLength;
        }

        /// <summary>
        /// Limit becomes offset + actingBlockLength, so Limit and Size cover a longer block from
        /// the buffer, while the properties read only its first 24 bytes.
        /// </summary>
        public void WrapForDecode(DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            this._buffer = buffer;
            this._offset = offset;
            this._actingBlockLength = actingBlockLength;
            this._actingVersion = actingVersion;
            this.Limit = offset + this._actingBlockLength;
        }

        public int Size  => this._limit - this._offset;

        public int Limit  
        { 
            get => this._limit;
            set
            {
                this._buffer.CheckLimit(value);
                this._limit = value;
            }
        }

        /// <summary>
        /// NaN marks null, and because NaN never equals itself, comparing a TickSize to this
        /// constant with == is always false; double.IsNaN is the working test.
        /// </summary>
        public const double TickSizeNullValue = double.NaN;
        /// <summary>
        /// double.Epsilon is the smallest positive double, so zero and negative sizes fall outside
        /// the stated range.
        /// </summary>
        public const double TickSizeMinValue = double.Epsilon;
        public const double TickSizeMaxValue = double.MaxValue;

        public double TickSize  
        {
            get => this._buffer.DoubleGetLittleEndian(this._offset);
            set => this._buffer.DoublePutLittleEndian(this._offset, value);
        }

        public const double LotSizeNullValue = double.NaN;
        public const double LotSizeMinValue = double.Epsilon;
        public const double LotSizeMaxValue = double.MaxValue;

        public double LotSize  
        {
            get => this._buffer.DoubleGetLittleEndian(this._offset + 8);
            set => this._buffer.DoublePutLittleEndian(this._offset + 8, value);
        }

        /// <summary>
        /// long.MinValue is the null marker, which is why the minimum valid time starts one above
        /// it.
        /// </summary>
        public const long LastTimeNullValue = long.MinValue;
        public const long LastTimeMinValue = long.MinValue + 1L;
        public const long LastTimeMaxValue = long.MaxValue;

        public long LastTime  
        {
            get => this._buffer.Int64GetLittleEndian(this._offset + 16);
            set => this._buffer.Int64PutLittleEndian(this._offset + 16, value);
        }
    }
}
