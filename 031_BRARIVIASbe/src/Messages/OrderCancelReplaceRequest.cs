/* Generated SBE (Simple Binary Encoding) message codec */
#pragma warning disable 1591

namespace BRARIVIA.Sbe.Messages
{
    /// <summary>
    /// Generated SBE: OrderCancelReplaceRequest
    /// </summary>
    public sealed class OrderCancelReplaceRequest
    {
        /// <summary>
        /// SBE field ID
        /// </summary>
        public const int AccountIdId = 1;
        /// <summary>
        /// SBE null value
        /// </summary>
        public const int AccountIdNullValue = -2147483648;
        /// <summary>
        /// SBE min value
        /// </summary>
        public const int AccountIdMinValue = -2147483647;
        /// <summary>
        /// SBE max value
        /// </summary>
        public const int AccountIdMaxValue = 2147483647;
        /// <summary>
        /// SBE field ID
        /// </summary>
        public const int SecurityIdId = 2;
        /// <summary>
        /// SBE null value
        /// </summary>
        public const long SecurityIdNullValue = -9223372036854775808L;
        /// <summary>
        /// SBE min value
        /// </summary>
        public const long SecurityIdMinValue = -9223372036854775807L;
        /// <summary>
        /// SBE max value
        /// </summary>
        public const long SecurityIdMaxValue = 9223372036854775807L;
        /// <summary>
        /// SBE field ID
        /// </summary>
        public const int OldExtIdId = 3;
        /// <summary>
        /// SBE null value
        /// </summary>
        public const long OldExtIdNullValue = -9223372036854775808L;
        /// <summary>
        /// SBE min value
        /// </summary>
        public const long OldExtIdMinValue = -9223372036854775807L;
        /// <summary>
        /// SBE max value
        /// </summary>
        public const long OldExtIdMaxValue = 9223372036854775807L;
        /// <summary>
        /// SBE field ID
        /// </summary>
        public const int OldOrderIdId = 4;
        /// <summary>
        /// SBE null value
        /// </summary>
        public const long OldOrderIdNullValue = -9223372036854775808L;
        /// <summary>
        /// SBE min value
        /// </summary>
        public const long OldOrderIdMinValue = -9223372036854775807L;
        /// <summary>
        /// SBE max value
        /// </summary>
        public const long OldOrderIdMaxValue = 9223372036854775807L;
        /// <summary>
        /// SBE field ID
        /// </summary>
        public const int ExtIdId = 5;
        /// <summary>
        /// SBE null value
        /// </summary>
        public const long ExtIdNullValue = -9223372036854775808L;
        /// <summary>
        /// SBE min value
        /// </summary>
        public const long ExtIdMinValue = -9223372036854775807L;
        /// <summary>
        /// SBE max value
        /// </summary>
        public const long ExtIdMaxValue = 9223372036854775807L;
        /// <summary>
        /// SBE field ID
        /// </summary>
        public const int SideId = 6;
        /// <summary>
        /// SBE field ID
        /// </summary>
        public const int OrdTypeId = 7;
        /// <summary>
        /// SBE field ID
        /// </summary>
        public const int PriceId = 8;
        /// <summary>
        /// SBE null value
        /// </summary>
        public const double PriceNullValue = double.NaN;
        /// <summary>
        /// SBE min value
        /// </summary>
        public const double PriceMinValue = 5E-324;
        /// <summary>
        /// SBE max value
        /// </summary>
        public const double PriceMaxValue = 1.7976931348623157E+308;
        /// <summary>
        /// SBE field ID
        /// </summary>
        public const int StopPxId = 9;
        /// <summary>
        /// SBE null value
        /// </summary>
        public const double StopPxNullValue = double.NaN;
        /// <summary>
        /// SBE min value
        /// </summary>
        public const double StopPxMinValue = 5E-324;
        /// <summary>
        /// SBE max value
        /// </summary>
        public const double StopPxMaxValue = 1.7976931348623157E+308;
        /// <summary>
        /// SBE field ID
        /// </summary>
        public const int OrderQtyId = 10;
        /// <summary>
        /// SBE null value
        /// </summary>
        public const double OrderQtyNullValue = double.NaN;
        /// <summary>
        /// SBE min value
        /// </summary>
        public const double OrderQtyMinValue = 5E-324;
        /// <summary>
        /// SBE max value
        /// </summary>
        public const double OrderQtyMaxValue = 1.7976931348623157E+308;
        /// <summary>
        /// SBE field ID
        /// </summary>
        public const int TimeInForceId = 11;
        /// <summary>
        /// SBE field ID
        /// </summary>
        public const int ExpiryDateId = 12;
        /// <summary>
        /// SBE null value
        /// </summary>
        public const ushort ExpiryDateNullValue = 65535;
        /// <summary>
        /// SBE min value
        /// </summary>
        public const ushort ExpiryDateMinValue = 0;
        /// <summary>
        /// SBE max value
        /// </summary>
        public const ushort ExpiryDateMaxValue = 65534;
        /// <summary>
        /// SBE field ID
        /// </summary>
        public const int EcnId = 13;
        /// <summary>
        /// SBE null value
        /// </summary>
        public const byte EcnNullValue = 255;
        /// <summary>
        /// SBE min value
        /// </summary>
        public const byte EcnMinValue = 0;
        /// <summary>
        /// SBE max value
        /// </summary>
        public const byte EcnMaxValue = 254;
        /// <summary>
        /// SBE field ID
        /// </summary>
        public const int OCOGroupId = 14;
        /// <summary>
        /// SBE character encoding type
        /// </summary>
        public const string OCOGroupCharacterEncoding = "UTF-8";
        /// <summary>
        /// SBE header size: length
        /// </summary>
        public const int OCOGroupHeaderSize = 1;
        /// <summary>
        /// SBE field ID
        /// </summary>
        public const int CommentId = 15;
        /// <summary>
        /// SBE character encoding type
        /// </summary>
        public const string CommentCharacterEncoding = "UTF-8";
        /// <summary>
        /// SBE header size: length
        /// </summary>
        public const int CommentHeaderSize = 1;
    
        /// <summary>
        /// The fixed-block field offsets add up to 66: AccountId at 0 (4 bytes), the four 8-byte
        /// ids at 4, 12, 20 and 28, Side at 36, OrdType at 37, Price at 38, StopPx at 46, OrderQty
        /// at 54, TimeInForce at 62, ExpiryDate at 63 (2 bytes) and Ecn at 65 (1 byte). Changing
        /// any field width or offset means changing this value and both wrap methods with it.
        /// </summary>
        public const ushort BlockLength = (ushort)66;
        public const ushort TemplateId = (ushort)47;
        public const ushort BLOCK_LENGTH = BlockLength, TEMPLATE_ID = TemplateId; // the names the connector reads them by
        public static class GroupSizeEncoding { public const int DecodeLength = OCOGroupHeaderSize; } // the texts' length prefix, as the connector names it
        public const ushort SchemaId = (ushort)1;
        public const ushort Schema_Version = (ushort)6;
        public const string SemanticType = "";

        private readonly OrderCancelReplaceRequest _parentMessage;

        private BRARIVIA.Sbe.Base.DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;

        public OrderCancelReplaceRequest()
        {
            // Points to this instance, because the message is the top level and has no enclosing
            // message.
            _parentMessage = this;
        }

        /// <summary>
        /// offset in bytes into the buffer where the encoding starts
        /// </summary>
        /// <value>offset in bytes into the buffer where the encoding starts</value>
        public int Offset
        {
            get
            {
                return _offset;
            }
        }
     /// <summary>
     /// overlays the buffer with a new offset and limit,
     /// using the schema's block length and version
     /// </summary>
     /// <param name="buffer">to wrap</param>
     /// <param name="offset">to begin at</param>
        public void WrapForEncode(
            BRARIVIA.Sbe.Base.DirectBuffer buffer, 
            int offset)
        {
            // This encode-side wrap fixes the block length at 66 and the version at 6 to match
            // BlockLength and Schema_Version. Limit starts right after the fixed block, where the
            // variable-length fields begin.
            int os = offset;

            _buffer = buffer;
            _offset = os;
            _actingBlockLength = 66;
            _actingVersion = 6;
            Limit = os + _actingBlockLength;
        }

        /// <summary>
        /// overlay the buffer with a new offset and limit
        /// </summary>
        /// <param name="buffer">to wrap</param>
        /// <param name="offset">to begin at</param>
        /// <param name="actingBlockLength">byte length of a message item</param>
        /// <param name="actingVersion">for the message</param>
        public void WrapForDecode(
            BRARIVIA.Sbe.Base.DirectBuffer buffer,
            int offset,
            int actingBlockLength,
            int actingVersion)
        {
            // On decode, the block length and version come from the received header, not from the
            // constants. Limit is placed at offset + actingBlockLength, so a sender with a longer
            // block still has its variable-length fields found at the right position.
            int os = offset;

            _buffer = buffer;
            _offset = os;
            _actingBlockLength = actingBlockLength;
            _actingVersion = actingVersion;
            Limit = os + _actingBlockLength;
        }

        /// <summary>
        /// The encoded length of the message in bytes.
        /// Limit must be set before calling.
        /// </summary>
        public int Size
        {
            get
            {
                // This is the byte count from the start of the block up to the current Limit. It
                // only covers the variable-length fields after they have been written or read.
                return _limit - _offset;
            }
        }

        /// <summary>
        /// Limit of the message byte in the buffer.
        /// </summary>
        public int Limit
        {
            get
            {
                return _limit;
            }

            set
            {
                // Every change to Limit is checked against the buffer capacity, so moving past the
                // end is caught at this point rather than on a later read or write.
                _buffer.CheckLimit(value);
                _limit = value;
            }
        }

        public static string AccountIdMetaAttribute(MetaAttribute metaAttribute)
        {
            if (MetaAttribute.Epoch == metaAttribute) return z.eb(410171554);
            if (MetaAttribute.TimeUnit == metaAttribute) return z.eb(410171605);
            if (MetaAttribute.SemanticType == metaAttribute) return z.eb(410173326);
            return "";
        }

        public int AccountId
        {
            get
            {
                // int.MinValue is used as the null value, so the usable range starts at
                // -2147483647.
                return _buffer.Int32GetLittleEndian(this._offset + 0);
            }

            set
            {
                _buffer .Int32PutLittleEndian(this._offset + 0, value);
            }
        }

        public static string SecurityIdMetaAttribute(MetaAttribute metaAttribute)
        {
            if (MetaAttribute.Epoch == metaAttribute) return z.eb(410171554);
            if (MetaAttribute.TimeUnit == metaAttribute) return z.eb(410171605);
            if (MetaAttribute.SemanticType == metaAttribute) return z.eb(410173326);
            return "";
        }

        public long SecurityId
        {
            get
            {
                return _buffer.Int64GetLittleEndian(this._offset + 4);
            }

            set
            {
                _buffer .Int64PutLittleEndian(this._offset + 4, value);
            }
        }

        public static string OldExtIdMetaAttribute(MetaAttribute metaAttribute)
        {
            if (MetaAttribute.Epoch == metaAttribute) return z.eb(410171554);
            if (MetaAttribute.TimeUnit == metaAttribute) return z.eb(410171605);
            if (MetaAttribute.SemanticType == metaAttribute) return z.eb(410173326);
            return "";
        }

        public long OldExtId
        {
            get
            {
                return _buffer.Int64GetLittleEndian(this._offset + 12);
            }

            set
            {
                _buffer .Int64PutLittleEndian(this._offset + 12, value);
            }
        }

        public static string OldOrderIdMetaAttribute(MetaAttribute metaAttribute)
        {
            if (MetaAttribute.Epoch == metaAttribute) return z.eb(410171554);
            if (MetaAttribute.TimeUnit == metaAttribute) return z.eb(410171605);
            if (MetaAttribute.SemanticType == metaAttribute) return z.eb(410173326);
            return "";
        }

        public long OldOrderId
        {
            get
            {
                return _buffer.Int64GetLittleEndian(this._offset + 20);
            }

            set
            {
                _buffer .Int64PutLittleEndian(this._offset + 20, value);
            }
        }

        public static string ExtIdMetaAttribute(MetaAttribute metaAttribute)
        {
            if (MetaAttribute.Epoch == metaAttribute) return z.eb(410171554);
            if (MetaAttribute.TimeUnit == metaAttribute) return z.eb(410171605);
            if (MetaAttribute.SemanticType == metaAttribute) return z.eb(410173326);
            return "";
        }

        public long ExtId
        {
            get
            {
                return _buffer.Int64GetLittleEndian(this._offset + 28);
            }

            set
            {
                _buffer .Int64PutLittleEndian(this._offset + 28, value);
            }
        }

        public static string SideMetaAttribute(MetaAttribute metaAttribute)
        {
            if (MetaAttribute.Epoch == metaAttribute) return z.eb(410171554);
            if (MetaAttribute.TimeUnit == metaAttribute) return z.eb(410171605);
            if (MetaAttribute.SemanticType == metaAttribute) return z.eb(410172414);
            return "";
        }

        public BRARIVIA.Sbe.Messages.Side Side
        {
            get
            {
                // Side is stored as one character byte and cast to the enum without a range check,
                // so an unknown byte from the wire gives an enum value that has no name.
                return (BRARIVIA.Sbe.Messages.Side)_buffer.CharGet(this._offset + 36);
            }

            set
            {
                _buffer .CharPut(this._offset + 36, (byte)value);
            }
        }

        public static string OrdTypeMetaAttribute(MetaAttribute metaAttribute)
        {
            if (MetaAttribute.Epoch == metaAttribute) return z.eb(410171554);
            if (MetaAttribute.TimeUnit == metaAttribute) return z.eb(410171605);
            if (MetaAttribute.SemanticType == metaAttribute) return z.eb(410172414);
            return "";
        }

        public BRARIVIA.Sbe.Messages.OrdType OrdType
        {
            get
            {
                // OrdType is stored as one character byte at offset 37 and cast to the enum
                // without validation.
                return (BRARIVIA.Sbe.Messages.OrdType)_buffer.CharGet(this._offset + 37);
            }

            set
            {
                _buffer .CharPut(this._offset + 37, (byte)value);
            }
        }

        public static string PriceMetaAttribute(MetaAttribute metaAttribute)
        {
            if (MetaAttribute.Epoch == metaAttribute) return z.eb(410171554);
            if (MetaAttribute.TimeUnit == metaAttribute) return z.eb(410171605);
            if (MetaAttribute.SemanticType == metaAttribute) return z.eb(410173360);
            return "";
        }

        public double Price
        {
            get
            {
                // NaN is the null value for Price, so use double.IsNaN to test for it, because NaN
                // never compares equal to PriceNullValue.
                return _buffer.DoubleGetLittleEndian(this._offset + 38);
            }

            set
            {
                _buffer .DoublePutLittleEndian(this._offset + 38, value);
            }
        }

        public static string StopPxMetaAttribute(MetaAttribute metaAttribute)
        {
            if (MetaAttribute.Epoch == metaAttribute) return z.eb(410171554);
            if (MetaAttribute.TimeUnit == metaAttribute) return z.eb(410171605);
            if (MetaAttribute.SemanticType == metaAttribute) return z.eb(410173360);
            return "";
        }

        public double StopPx
        {
            get
            {
                return _buffer.DoubleGetLittleEndian(this._offset + 46);
            }

            set
            {
                _buffer .DoublePutLittleEndian(this._offset + 46, value);
            }
        }

        public static string OrderQtyMetaAttribute(MetaAttribute metaAttribute)
        {
            if (MetaAttribute.Epoch == metaAttribute) return z.eb(410171554);
            if (MetaAttribute.TimeUnit == metaAttribute) return z.eb(410171605);
            if (MetaAttribute.SemanticType == metaAttribute) return z.eb(410173326);
            return "";
        }

        public double OrderQty
        {
            get
            {
                return _buffer.DoubleGetLittleEndian(this._offset + 54);
            }

            set
            {
                _buffer .DoublePutLittleEndian(this._offset + 54, value);
            }
        }

        public static string TimeInForceMetaAttribute(MetaAttribute metaAttribute)
        {
            if (MetaAttribute.Epoch == metaAttribute) return z.eb(410171554);
            if (MetaAttribute.TimeUnit == metaAttribute) return z.eb(410171605);
            if (MetaAttribute.SemanticType == metaAttribute) return z.eb(410172414);
            return "";
        }

        public BRARIVIA.Sbe.Messages.TimeInForce TimeInForce
        {
            get
            {
                // TimeInForce is stored as one character byte at offset 62 and cast to the enum
                // without validation.
                return (BRARIVIA.Sbe.Messages.TimeInForce)_buffer.CharGet(this._offset + 62);
            }

            set
            {
                _buffer .CharPut(this._offset + 62, (byte)value);
            }
        }

        public static string ExpiryDateMetaAttribute(MetaAttribute metaAttribute)
        {
            if (MetaAttribute.Epoch == metaAttribute) return z.eb(410171554);
            if (MetaAttribute.TimeUnit == metaAttribute) return z.eb(410171605);
            if (MetaAttribute.SemanticType == metaAttribute) return "";
            return "";
        }

        public ushort ExpiryDate
        {
            get
            {
                // ExpiryDate sits at the odd offset 63, so this 2-byte read is unaligned. A value
                // of 65535 means no value has been set.
                return _buffer.Uint16GetLittleEndian(this._offset + 63);
            }

            set
            {
                _buffer .Uint16PutLittleEndian(this._offset + 63, value);
            }
        }

        public static string EcnMetaAttribute(MetaAttribute metaAttribute)
        {
            if (MetaAttribute.Epoch == metaAttribute) return z.eb(410171554);
            if (MetaAttribute.TimeUnit == metaAttribute) return z.eb(410171605);
            if (MetaAttribute.SemanticType == metaAttribute) return z.eb(410173326);
            return "";
        }

        public byte Ecn
        {
            get
            {
                // A value of 255 means no ECN has been set, so the usable range is 0 to 254.
                return _buffer.Uint8Get(this._offset + 65);
            }

            set
            {
                _buffer .Uint8Put(this._offset + 65, value);
            }
        }

        public static string OCOGroupMetaAttribute(MetaAttribute metaAttribute)
        {
            if (MetaAttribute.Epoch == metaAttribute) return z.eb(410171554);
            if (MetaAttribute.TimeUnit == metaAttribute) return z.eb(410171605);
            if (MetaAttribute.SemanticType == metaAttribute) return "";
            return "";
        }

        /// <summary>
        /// Reads the OCOGroup variable-length field at the current Limit: a one-byte length prefix
        /// followed by that many bytes. Limit is advanced past the whole field even when fewer
        /// bytes are copied, so OCOGroup must be read before Comment and only once per wrap. For
        /// example, with Limit at 66, a stored length of 10 and a requested length of 4, four bytes
        /// are copied and Limit becomes 77.
        /// </summary>
        public int GetOCOGroup(byte[] dst, int dstOffset, int length)
        {
            int pos = this.Limit;
            _buffer.CheckLimit(pos + 1);
            int dataLength = _buffer.Uint8Get(pos);
            int bytesCopied = System.Math.Min(length, dataLength);
            // Limit is moved, and checked against the buffer, before the copy, so a stored length
            // that runs past the buffer end fails here rather than during the copy.
            Limit = pos + 1 + dataLength;
            _buffer.GetBytes(pos + 1, dst, dstOffset, bytesCopied);

            return bytesCopied;
        }

        /// <summary>
        /// Writes the OCOGroup field at the current Limit, so it must come after the fixed block
        /// and before SetComment. The length prefix is a single byte, so only lengths 0 to 255
        /// are written; a larger length is refused.
        /// </summary>
        public int SetOCOGroup(byte[] src, int srcOffset, int length)
        {
            if (length > byte.MaxValue) throw new System.ArgumentOutOfRangeException("length");
            int pos = this.Limit;
            // Limit is advanced and checked against the buffer before any byte is written, so a
            // field that does not fit leaves the earlier bytes unchanged.
            Limit = pos + 1 + length;
            _buffer.Uint8Put(pos, (byte)length);
            _buffer.SetBytes(pos + 1, src, srcOffset, length);

            return length;
        }

        public static string CommentMetaAttribute(MetaAttribute metaAttribute)
        {
            if (MetaAttribute.Epoch == metaAttribute) return z.eb(410171554);
            if (MetaAttribute.TimeUnit == metaAttribute) return z.eb(410171605);
            if (MetaAttribute.SemanticType == metaAttribute) return "";
            return "";
        }

        /// <summary>
        /// Reads the Comment field, which follows OCOGroup on the wire. It starts at the current
        /// Limit, so GetOCOGroup must already have moved Limit past the OCOGroup bytes, or this
        /// call reads OCOGroup's data as the comment.
        /// </summary>
        public int GetComment(byte[] dst, int dstOffset, int length)
        {
            int pos = this.Limit;
            _buffer.CheckLimit(pos + 1);
            int dataLength = _buffer.Uint8Get(pos);
            int bytesCopied = System.Math.Min(length, dataLength);
            Limit = pos + 1 + dataLength;
            _buffer.GetBytes(pos + 1, dst, dstOffset, bytesCopied);

            return bytesCopied;
        }

        /// <summary>
        /// Writes the Comment field at the current Limit, which must already sit past the OCOGroup
        /// field. It has the same one-byte length prefix, so the length is limited to 0 to 255.
        /// When both fields are set, Size afterwards is 66 + 1 + OCOGroup length + 1 + Comment
        /// length.
        /// </summary>
        public int SetComment(byte[] src, int srcOffset, int length)
        {
            if (length > byte.MaxValue) throw new System.ArgumentOutOfRangeException("length");
            int pos = this.Limit;
            Limit = pos + 1 + length;
            _buffer.Uint8Put(pos, (byte)length);
            _buffer.SetBytes(pos + 1, src, srcOffset, length);

            return length;
        }
    }
}
#pragma warning restore 1591
