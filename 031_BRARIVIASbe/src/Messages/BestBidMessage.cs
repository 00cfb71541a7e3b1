// This part's codec of the server's best bid (template 100): the same layout as its best ask beside it (BestAskMessage).
/* Generated SBE (Simple Binary Encoding) message codec. */
#pragma warning disable 1591 // suppress missing XML documentation on public fields and methods

namespace BRARIVIA.Sbe.Messages
{
    using BRARIVIA.Sbe.Base;

    /// <summary>
    /// Codec over a 24-byte block: SecurityId in bytes 0-7, Price in 8-15, Volume in 16-23, all
    /// little-endian. Wrap it on a buffer and offset before touching any field.
    /// </summary>
    public sealed class BestBidMessage
    {
        private readonly BestBidMessage _parentMessage;
        private BRARIVIA.Sbe.Base.DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;

        /// <summary>
        /// BlockLength and BLOCK_LENGTH are one value under two names, as are TemplateId and
        /// TEMPLATE_ID.
        /// </summary>
        public const ushort BlockLength = (ushort)24;
        public const ushort TemplateId = (ushort)100;
        public const ushort BLOCK_LENGTH = BlockLength;
        public const ushort TEMPLATE_ID = TemplateId;
        public const ushort SchemaId = (ushort)1;
        public const ushort Schema_Version = (ushort)6;
        public const string SemanticType = "";

        public BestBidMessage()
        {
            this._parentMessage = this;
        }

        public int Offset => this._offset;

        public void WrapForEncode(BRARIVIA.Sbe.Base.DirectBuffer buffer, int offset)
        {
            this._buffer = buffer;
            this._offset = offset;
            // Encoding always writes this layout's own block length and schema version, 24 and 6,
            // rather than taking them from the caller.
            this._actingBlockLength = 24;
            this._actingVersion = 6;
            this.Limit = offset + this._actingBlockLength;
        }

        public void WrapForDecode(BRARIVIA.Sbe.Base.DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            this._buffer = buffer;
            this._offset = offset;
            this._actingBlockLength = actingBlockLength;
            this._actingVersion = actingVersion;
            // When decoding, Limit ends at the sender's block length rather than at 24, so Size
            // reports the block as received. Fields are still read at their fixed offsets.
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

        public const int SecurityIdId = 1;
        /// <summary>
        /// The null marker is long.MinValue, one below the smallest valid id. The getter returns it
        /// unchanged, so callers compare against this constant.
        /// </summary>
        public const long SecurityIdNullValue = -9223372036854775808L;
        public const long SecurityIdMinValue = -9223372036854775807L;
        public const long SecurityIdMaxValue = 9223372036854775807L;

        /// <summary>
        /// Every metadata function in this class gives the same answers: unix epoch, nanosecond
        /// unit, an empty semantic type, and an empty string for any other attribute.
        /// </summary>
        public static string SecurityIdMetaAttribute(MetaAttribute metaAttribute)
        {
            switch (metaAttribute)
            {
                case MetaAttribute.Epoch: return "unix";
                case MetaAttribute.TimeUnit: return "nanosecond";
                case MetaAttribute.SemanticType: return "";
            }

            return string.Empty;
        }

        public long SecurityId
        {
            get => this._buffer.Int64GetLittleEndian(this._offset + 0);
            set => this._buffer.Int64PutLittleEndian(this._offset + 0, value);
        }

        public const int PriceId = 2;
        /// <summary>
        /// NaN marks an absent price. NaN never compares equal to anything, so test it with
        /// double.IsNaN rather than ==.
        /// </summary>
        public const double PriceNullValue = double.NaN;
        /// <summary>
        /// The minimum is the smallest positive subnormal double, so zero and negative prices fall
        /// outside the stated range.
        /// </summary>
        public const double PriceMinValue = 4.9E-324;
        public const double PriceMaxValue = 1.7976931348623157E308;

        public static string PriceMetaAttribute(MetaAttribute metaAttribute)
        {
            switch (metaAttribute)
            {
                case MetaAttribute.Epoch: return "unix";
                case MetaAttribute.TimeUnit: return "nanosecond";
                case MetaAttribute.SemanticType: return "";
            }

            return string.Empty;
        }

        public double Price
        {
            get => this._buffer.DoubleGetLittleEndian(this._offset + 8);
            set => this._buffer.DoublePutLittleEndian(this._offset + 8, value);
        }

        public const int VolumeId = 3;
        /// <summary>
        /// Volume has the same NaN null and the same range as Price.
        /// </summary>
        public const double VolumeNullValue = double.NaN;
        public const double VolumeMinValue = 4.9E-324;
        public const double VolumeMaxValue = 1.7976931348623157E308;

        public static string VolumeMetaAttribute(MetaAttribute metaAttribute)
        {
            switch (metaAttribute)
            {
                case MetaAttribute.Epoch: return "unix";
                case MetaAttribute.TimeUnit: return "nanosecond";
                case MetaAttribute.SemanticType: return "";
            }

            return string.Empty;
        }

        public double Volume
        {
            get => this._buffer.DoubleGetLittleEndian(this._offset + 16);
            set => this._buffer.DoublePutLittleEndian(this._offset + 16, value);
        }
    }
}
