/*
 * Reads and writes a fixed 32-byte request record directly in a DirectBuffer, holding four
 * little-endian 64-bit integers at offsets 0, 8, 16 and 24 from the wrapped offset. WrapForEncode
 * or WrapForDecode must be called first, because every property reads through _buffer and _offset.
 * The instance holds no bytes of its own except when the headerSize constructor allocates a
 * buffer. Once wrapped, Limit marks the end of the block, and Size reports how many bytes the
 * record spans from Offset.
 */
using BRARIVIA.Core.Sbe;

namespace BRARIVIA.Core.Server.MarketData
{
    public sealed class MarketDepthsRequestMessage : ISbeMessage
    {
        /// <summary>
        /// Sum of the four 8-byte fields; BlockLength returns the same number.
        /// </summary>
        public const ushort Block_Length = (ushort)32;
        public const ushort Template_Id = (ushort)19;
        public const ushort Schema_Id = (ushort)1;
        public const ushort Schema_Version = (ushort)1;
        public const string Semantic_Type = "";

        private readonly MarketDepthsRequestMessage _parentMessage;
        private BRARIVIA.Core.Sbe.DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;

        public MarketDepthsRequestMessage()
        {
            this._parentMessage = this;
        }

        /// <summary>
        /// Allocates headerSize + 32 bytes and wraps at headerSize, leaving the first headerSize
        /// bytes free ahead of the block; with headerSize 8 the buffer is 40 bytes and the fields
        /// occupy bytes 8 to 39.
        /// </summary>
        public MarketDepthsRequestMessage(int headerSize)
          : this()
        {
            this.WrapForEncode(new BRARIVIA.Core.Sbe.DirectBuffer(headerSize + 32), headerSize);
        }

        public ushort BlockLength => 32;

        public ushort TemplateId => 19;

        public ushort SchemaId => 1;

        public ushort SchemaVersion => 1;

        public string SemanticType => string.Empty;

        public BRARIVIA.Core.Sbe.DirectBuffer DirectBuffer => this._buffer;

        public int Offset => this._offset;

        public void WrapForEncode(BRARIVIA.Core.Sbe.DirectBuffer buffer, int offset)
        {
            this._buffer = buffer;
            this._offset = offset;
            this._actingBlockLength = (int)this.BlockLength;
            this._actingVersion = (int)this.SchemaVersion;
            // Setting Limit through the property passes the end position to the buffer's
            // CheckLimit before storing it; after an encode wrap, Size is 32.
            this.Limit = offset + this._actingBlockLength;
        }

        /// <summary>
        /// The caller supplies the block length and version, so Limit lands after the block as
        /// given even if that is not 32 bytes, while the fields are still read at their fixed
        /// offsets.
        /// </summary>
        public void WrapForDecode(
          BRARIVIA.Core.Sbe.DirectBuffer buffer,
          int offset,
          int actingBlockLength,
          int actingVersion)
        {
            this._buffer = buffer;
            this._offset = offset;
            this._actingBlockLength = actingBlockLength;
            this._actingVersion = actingVersion;
            this.Limit = offset + this._actingBlockLength;
        }

        public int Size => this._limit - this._offset;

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
        /// Each field accessor reads or writes straight to the buffer at _offset plus a fixed byte
        /// position, and nothing is cached in the object.
        /// </summary>
        public long RequestId
        {
            get => this._buffer.Int64GetLittleEndian(this._offset + 0);
            set => this._buffer.Int64PutLittleEndian(this._offset + 0, value);
        }

        /// <summary>
        /// long.MinValue is reserved as the null marker, which is why the minimum valid value is
        /// one above it; the same pattern holds for the other three fields.
        /// </summary>
        public const long RequestIdNullValue = long.MinValue;
        public const long RequestIdMinValue = -9223372036854775807;
        public const long RequestIdMaxValue = 9223372036854775807;

        public long ContractId
        {
            get => this._buffer.Int64GetLittleEndian(this._offset + 8);
            set => this._buffer.Int64PutLittleEndian(this._offset + 8, value);
        }

        public const long ContractIdNullValue = long.MinValue;
        public const long ContractIdMinValue = -9223372036854775807;
        public const long ContractIdMaxValue = 9223372036854775807;

        public long From
        {
            get => this._buffer.Int64GetLittleEndian(this._offset + 16);
            set => this._buffer.Int64PutLittleEndian(this._offset + 16, value);
        }

        public const long FromNullValue = long.MinValue;
        public const long FromMinValue = -9223372036854775807;
        public const long FromMaxValue = 9223372036854775807;

        public long To
        {
            get => this._buffer.Int64GetLittleEndian(this._offset + 24);
            set => this._buffer.Int64PutLittleEndian(this._offset + 24, value);
        }

        public const long ToNullValue = long.MinValue;
        public const long ToMinValue = -9223372036854775807;
        public const long ToMaxValue = 9223372036854775807;
    }
}
