/*
 * Reads and writes one fixed-size trade record in place inside a DirectBuffer, working straight on
 * the buffer's bytes rather than on a copy. A caller first calls WrapForEncode or WrapForDecode to
 * bind the buffer and start offset. After that, each property reads or writes little-endian bytes
 * at that offset plus a fixed field position. Limit marks the end of the record's root block, and
 * every change to it is passed through the buffer's CheckLimit. Each field also has constants for
 * its id, null, minimum and maximum values, plus a meta-attribute lookup.
 */
using System.Runtime.CompilerServices;
using BRARIVIA.Sbe.Base;

namespace BRARIVIA.Sbe.Messages
{
    public sealed class TradeReport
    {
        /// <summary>
        /// Equals the sum of the field widths: 8+8+8+1+8+8+1+8 = 50, so Commission at position 42
        /// ends exactly at byte 50.
        /// </summary>
        public const ushort BlockLength = (ushort)50;
        public const ushort TemplateId = (ushort)44;
        public const ushort BLOCK_LENGTH = BlockLength, TEMPLATE_ID = TemplateId; // the names the connector reads them by
        public const ushort SchemaId = (ushort)1;
        public const ushort Schema_Version = (ushort)6;
        public const string SemanticType = "";
        private readonly TradeReport _parentMessage;
        private DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        /// <summary>
        /// On encode this is always BlockLength; on decode it is whatever the caller passes, so
        /// Limit and Size follow the sender's block length.
        /// </summary>
        private int _actingBlockLength;
        private int _actingVersion;

        public int Offset => _offset;

        public TradeReport()
        {
            _parentMessage = this;
        }

        /// <summary>
        /// Binds the buffer for writing with this schema's own block length and version; for
        /// example, offset 8 gives Limit 58.
        /// </summary>
        public void WrapForEncode(DirectBuffer buffer, int offset)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = BlockLength;
            _actingVersion = Schema_Version;
            Limit = offset + _actingBlockLength;
        }

        /// <summary>
        /// Unlike encode, the block length and version come from the caller, usually read from a
        /// message header. Only Limit and Size depend on actingBlockLength; field positions stay
        /// fixed.
        /// </summary>
        public void WrapForDecode(DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = actingBlockLength;
            _actingVersion = actingVersion;
            Limit = offset + _actingBlockLength;
        }

        /// <summary>
        /// Right after either wrap call this equals the acting block length, such as 50 on encode.
        /// </summary>
        public int Size => _limit - _offset;

        /// <summary>
        /// Setting the limit calls the buffer's CheckLimit with the new value before _limit is
        /// stored.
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

        public const int TimeId = 1;

        /// <summary>
        /// Returns "unix" for Epoch and "millis" for TimeUnit, and an empty string for SemanticType
        /// or any other attribute.
        /// </summary>
        public static string TimeMetaAttribute(MetaAttribute metaAttribute)
        {
            switch(metaAttribute)
            {
                case MetaAttribute.Epoch: return "unix";
                case MetaAttribute.TimeUnit: return "millis";
                case MetaAttribute.SemanticType: return "";
            }

            return "";
        }

        /// <summary>
        /// The all-ones ulong is reserved as null, so the largest valid value is one below it.
        /// </summary>
        public const ulong TimeNullValue = 18446744073709551615UL;
        public const ulong TimeMinValue = 0UL;
        public const ulong TimeMaxValue = 18446744073709551614UL;

        public ulong Time
        {
            get
            {
                // Time occupies bytes 0–7 of the block.
                return _buffer.Uint64GetLittleEndian(_offset + 0);
            }

            set
            {
                _buffer.Uint64PutLittleEndian(_offset + 0, value);
            }
        }

        public const int ExtIdId = 2;

        public static string ExtIdMetaAttribute(MetaAttribute metaAttribute)
        {
            switch(metaAttribute)
            {
                case MetaAttribute.Epoch: return "unix";
                case MetaAttribute.TimeUnit: return "millis";
                case MetaAttribute.SemanticType: return "";
            }

            return "";
        }

        /// <summary>
        /// long.MinValue is reserved as null, so the valid range starts one above it.
        /// </summary>
        public const long ExtIdNullValue = -9223372036854775808L;
        public const long ExtIdMinValue = -9223372036854775807L;
        public const long ExtIdMaxValue = 9223372036854775807L;

        public long ExtId
        {
            get
            {
                // ExtId occupies bytes 8–15.
                return _buffer.Int64GetLittleEndian(_offset + 8);
            }

            set
            {
                _buffer.Int64PutLittleEndian(_offset + 8, value);
            }
        }

        public const int TradeIdId = 5;

        public static string TradeIdMetaAttribute(MetaAttribute metaAttribute)
        {
            switch(metaAttribute)
            {
                case MetaAttribute.Epoch: return "unix";
                case MetaAttribute.TimeUnit: return "millis";
                case MetaAttribute.SemanticType: return "";
            }

            return "";
        }

        public const long TradeIdNullValue = -9223372036854775808L;
        public const long TradeIdMinValue = -9223372036854775807L;
        public const long TradeIdMaxValue = 9223372036854775807L;

        public long TradeId
        {
            get
            {
                // TradeId occupies bytes 16–23.
                return _buffer.Int64GetLittleEndian(_offset + 16);
            }

            set
            {
                _buffer.Int64PutLittleEndian(_offset + 16, value);
            }
        }

        public const int SideId = 3;

        public static string SideMetaAttribute(MetaAttribute metaAttribute)
        {
            switch(metaAttribute)
            {
                case MetaAttribute.Epoch: return "unix";
                case MetaAttribute.TimeUnit: return "millis";
                case MetaAttribute.SemanticType: return "";
            }

            return "";
        }

        public Side Side
        {
            get
            {
                // Side is a single byte at position 24, cast straight to the enum without a range
                // check, so any byte value comes back as a Side.
                return (Side)_buffer.CharGet(_offset + 24);
            }

            set
            {
                _buffer.CharPut(_offset + 24, (byte)value);
            }
        }

        public const int PriceId = 4;

        public static string PriceMetaAttribute(MetaAttribute metaAttribute)
        {
            switch(metaAttribute)
            {
                case MetaAttribute.Epoch: return "unix";
                case MetaAttribute.TimeUnit: return "millis";
                case MetaAttribute.SemanticType: return "";
            }

            return "";
        }

        /// <summary>
        /// NaN marks a null price. Because NaN never compares equal to itself, test for it with
        /// double.IsNaN rather than ==. The minimum is the smallest positive subnormal double, so
        /// the valid range excludes zero and negatives.
        /// </summary>
        public const double PriceNullValue = double.NaN;
        public const double PriceMinValue = 4.9E-324d;
        public const double PriceMaxValue = 1.7976931348623157E308d;

        public double Price
        {
            get
            {
                // Price occupies bytes 25–32, straight after the one-byte Side with no padding
                // between them.
                return _buffer.DoubleGetLittleEndian(_offset + 25);
            }

            set
            {
                _buffer.DoublePutLittleEndian(_offset + 25, value);
            }
        }

        public const int VolumeId = 5;

        public static string VolumeMetaAttribute(MetaAttribute metaAttribute)
        {
            switch(metaAttribute)
            {
                case MetaAttribute.Epoch: return "unix";
                case MetaAttribute.TimeUnit: return "millis";
                case MetaAttribute.SemanticType: return "";
            }

            return "";
        }

        public const double VolumeNullValue = double.NaN;
        public const double VolumeMinValue = 4.9E-324d;
        public const double VolumeMaxValue = 1.7976931348623157E308d;

        public double Volume
        {
            get
            {
                // Volume occupies bytes 33–40.
                return _buffer.DoubleGetLittleEndian(_offset + 33);
            }

            set
            {
                _buffer.DoublePutLittleEndian(_offset + 33, value);
            }
        }

        public const int EcnId = 6;

        public static string EcnMetaAttribute(MetaAttribute metaAttribute)
        {
            switch(metaAttribute)
            {
                case MetaAttribute.Epoch: return "unix";
                case MetaAttribute.TimeUnit: return "millis";
                case MetaAttribute.SemanticType: return "";
            }

            return "";
        }

        /// <summary>
        /// 255 is reserved as null, leaving 0–254 as valid values.
        /// </summary>
        public const byte EcnNullValue = (byte)255;
        public const byte EcnMinValue = (byte)0;
        public const byte EcnMaxValue = (byte)254;

        public byte Ecn
        {
            get
            {
                // Ecn is the single byte at position 41.
                return _buffer.Uint8Get(_offset + 41);
            }

            set
            {
                _buffer.Uint8Put(_offset + 41, value);
            }
        }

        public const int CommissionId = 7;

        public static string CommissionMetaAttribute(MetaAttribute metaAttribute)
        {
            switch(metaAttribute)
            {
                case MetaAttribute.Epoch: return "unix";
                case MetaAttribute.TimeUnit: return "millis";
                case MetaAttribute.SemanticType: return "";
            }

            return "";
        }

        public const double CommissionNullValue = double.NaN;
        public const double CommissionMinValue = 4.9E-324d;
        public const double CommissionMaxValue = 1.7976931348623157E308d;

        public double Commission
        {
            get
            {
                // Commission occupies bytes 42–49, the last eight bytes of the 50-byte block.
                return _buffer.DoubleGetLittleEndian(_offset + 42);
            }

            set
            {
                _buffer.DoublePutLittleEndian(_offset + 42, value);
            }
        }
    }
}
