/* Generated SBE (Simple Binary Encoding) message codec. */
#pragma warning disable 1591 // suppress missing XML documentation on public fields and methods

namespace BRARIVIA.Sbe.Messages
{
    using BRARIVIA.Sbe.Base;

    /// <summary>
    /// Codec for a 32-byte block that adds an unsigned 64-bit time after the security id. The
    /// layout is security id at 0, time at 8, price at 16 and volume at 24, each little-endian. A
    /// caller wraps the instance over a buffer and offset, either for writing or for reading.
    /// Writing uses the fixed length 32 and version 6; reading uses the length and version taken
    /// from the incoming message. The properties then access the buffer directly at those offsets.
    /// The limit set by either wrap goes through the buffer's CheckLimit, and Size reports how far
    /// that limit lies past the wrap offset.
    /// </summary>
    public sealed class BestAskWithTimeMessage
    {
        private readonly BestAskWithTimeMessage _parentMessage;
        private BRARIVIA.Sbe.Base.DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;

        public const ushort BlockLength = (ushort)32;
        public const ushort TemplateId = (ushort)103;
        public const ushort BLOCK_LENGTH = BlockLength, TEMPLATE_ID = TemplateId; // the names the connector reads them by
        public const ushort SchemaId = (ushort)1;
        public const ushort Schema_Version = (ushort)6;
        public const string SemanticType = "";

        public BestAskWithTimeMessage()
        {
            this._parentMessage = this;
        }

        public int Offset => this._offset;

        public void WrapForEncode(BRARIVIA.Sbe.Base.DirectBuffer buffer, int offset)
        {
            this._buffer = buffer;
            this._offset = offset;
            this._actingBlockLength = 32;
            this._actingVersion = 6;
            // Offset 0 gives a Limit of 32 and a Size of 32.
            this.Limit = offset + this._actingBlockLength;
        }

        public void WrapForDecode(BRARIVIA.Sbe.Base.DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            this._buffer = buffer;
            this._offset = offset;
            this._actingBlockLength = actingBlockLength;
            this._actingVersion = actingVersion;
            // A header block length below 32 puts Limit before the end of Volume, while the
            // getters still read bytes 24 to 31.
            this.Limit = offset + this._actingBlockLength;
        }

        public int Size => this._limit - this._offset;

        public int Limit
        {
            get => this._limit;

            set
            {
                this._buffer.CheckLimit(value);
                // The limit is stored only after CheckLimit returns.
                this._limit = value;
            }
        }

        public const int SecurityIdId = 1;
        public const long SecurityIdNullValue = -9223372036854775808L;
        public const long SecurityIdMinValue = -9223372036854775807L;
        public const long SecurityIdMaxValue = 9223372036854775807L;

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
            // Bytes 0 to 7, where long.MinValue is the null marker for this field.
            get => this._buffer.Int64GetLittleEndian(this._offset + 0);
            set => this._buffer.Int64PutLittleEndian(this._offset + 0, value);
        }

        public const int TimeId = 2;
        /// <summary>
        /// ulong.MaxValue means no time, so real times run from 0 up to one below it.
        /// </summary>
        public const ulong TimeNullValue = 18446744073709551615UL;
        public const ulong TimeMinValue = 0x0UL;
        public const ulong TimeMaxValue = 18446744073709551614UL;

        /// <summary>
        /// The unix and nanosecond answers fit Time as a count of nanoseconds from the Unix epoch.
        /// The same answers are returned for every other field too.
        /// </summary>
        public static string TimeMetaAttribute(MetaAttribute metaAttribute)
        {
            switch (metaAttribute)
            {
                case MetaAttribute.Epoch: return "unix";
                case MetaAttribute.TimeUnit: return "nanosecond";
                case MetaAttribute.SemanticType: return "";
            }

            return string.Empty;
        }

        public ulong Time
        {
            // Bytes 8 to 15, little-endian. The raw count is returned with no conversion to a date
            // type.
            get => this._buffer.Uint64GetLittleEndian(this._offset + 8);
            set => this._buffer.Uint64PutLittleEndian(this._offset + 8, value);
        }

        public const int PriceId = 3;
        /// <summary>
        /// NaN marks a missing price. Detect it with double.IsNaN, since NaN compares unequal to
        /// everything, itself included.
        /// </summary>
        public const double PriceNullValue = double.NaN;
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
            // Bytes 16 to 23, eight bytes later than in the 24-byte layout that has no time field.
            get => this._buffer.DoubleGetLittleEndian(this._offset + 16);
            set => this._buffer.DoublePutLittleEndian(this._offset + 16, value);
        }

        public const int VolumeId = 4;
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
            // Bytes 24 to 31, ending exactly at BlockLength.
            get => this._buffer.DoubleGetLittleEndian(this._offset + 24);
            set => this._buffer.DoublePutLittleEndian(this._offset + 24, value);
        }
    }
}
