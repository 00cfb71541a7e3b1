/*
 * Lays out a new-order message over a shared buffer as a fixed 50-byte block of eleven fields at
 * constant offsets, followed by two length-prefixed byte fields. A caller first wraps a buffer
 * with WrapForEncode or WrapForDecode, which records the start offset and puts Limit at the end of
 * the block. The fixed-field properties then read or write in place at offset plus a constant and
 * never move Limit. The two variable fields share Limit as a cursor, so each Get or Set advances
 * it, and they must be handled OCOGroup first, then Comment. Size reports the bytes covered so
 * far.
 */
#pragma warning disable 1591

using System;
using System.Text;
using BRARIVIA.Sbe.Base;

namespace BRARIVIA.Sbe.Messages
{
    public sealed class NewOrder
    {
        /// <summary>
        /// Sum of the fixed field widths: 4 + 8 + 8 + 1 + 1 + 8 + 8 + 8 + 1 + 2 + 1 = 50, so Ecn,
        /// the last field at offset 49, ends exactly at the block end.
        /// </summary>
        public const ushort BlockLength = (ushort)50;
        public const ushort TemplateId = (ushort)45;
        public const ushort BLOCK_LENGTH = BlockLength, TEMPLATE_ID = TemplateId; // the names the connector reads them by
        public static class GroupSizeEncoding { public const int DecodeLength = OCOGroupHeaderSize; } // the texts' length prefix, as the connector names it
        public const ushort SchemaId = (ushort)1;
        public const ushort Schema_Version = (ushort)6;
        public const string SemanticType = "";

        private readonly NewOrder _parentMessage;
        private BRARIVIA.Sbe.Base.DirectBuffer _buffer;
        /// <summary>
        /// Start of this message's fixed block in _buffer; every field offset below is added to it.
        /// </summary>
        private int _offset;
        /// <summary>
        /// First byte past what has been read or written so far; it is changed only through the
        /// Limit setter.
        /// </summary>
        private int _limit;
        /// <summary>
        /// Block length used to place the variable fields; on decode it comes from the caller and
        /// may differ from 50, while the fixed fields keep their constant offsets.
        /// </summary>
        private int _actingBlockLength;
        private int _actingVersion;

        public NewOrder()
        {
            _parentMessage = this;
        }

        public int Offset { get { return _offset; } }

        /// <summary>
        /// Starts a new message, fixing block length and version to this schema's own values.
        /// </summary>
        public void WrapForEncode(BRARIVIA.Sbe.Base.DirectBuffer buffer, int offset)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = BlockLength;
            _actingVersion = Schema_Version;
            // Variable data is written right after the 50-byte block, so the cursor starts there;
            // for example, offset 8 gives Limit 58.
            Limit = offset + _actingBlockLength;
        }

        /// <summary>
        /// actingBlockLength and actingVersion are taken as given; of the two, only the block
        /// length affects where later reads go.
        /// </summary>
        public void WrapForDecode(BRARIVIA.Sbe.Base.DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = actingBlockLength;
            _actingVersion = actingVersion;
            // Uses the caller's block length, so the variable fields are looked for after the
            // whole block even when it is longer or shorter than 50.
            Limit = offset + _actingBlockLength;
        }

        public int Size
        {
            get
            {
                // Grows as variable fields are handled; for example, offset 0 with a 5-byte
                // OCOGroup and a 3-byte Comment gives 50 + 6 + 4 = 60.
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
                // CheckLimit is given the new end before _limit is stored, so every cursor move
                // passes through it, including those made by the variable-field methods.
                _buffer.CheckLimit(value);
                _limit = value;
            }
        }

        public const int AccountIdId = 1;

        /// <summary>
        /// Picks this field's meta attribute by kind; any kind not listed falls through to the last
        /// return. Every lookup method below returns the same Epoch and TimeUnit entries and
        /// differs only in SemanticType.
        /// </summary>
        public static string AccountIdMetaAttribute(MetaAttribute metaAttribute)
        {
            switch (metaAttribute) 
            {
                case MetaAttribute.Epoch: return z.eb(410171554);
                case MetaAttribute.TimeUnit: return z.eb(410171605);
                case MetaAttribute.SemanticType: return z.eb(410173326);
            }

            return "";
        }

        /// <summary>
        /// int.MinValue marks an absent value, so the valid range starts one above it; the property
        /// checks neither, so a reader must compare against AccountIdNullValue itself.
        /// </summary>
        public const int AccountIdNullValue = -2147483648;
        public const int AccountIdMinValue = -2147483647;
        public const int AccountIdMaxValue = 2147483647;

        public int AccountId
        {
            get
            {
                // Bytes 0–3 of the block.
                return _buffer.Int32GetLittleEndian(_offset + 0);
            }
            set
            {
                _buffer.Int32PutLittleEndian(_offset + 0, value);
            }
        }

        public static string SecurityIdMetaAttribute(MetaAttribute metaAttribute)
        {
            switch (metaAttribute) 
            {
                case MetaAttribute.Epoch: return z.eb(410171554);
                case MetaAttribute.TimeUnit: return z.eb(410171605);
                case MetaAttribute.SemanticType: return z.eb(410173326);
            }

            return "";
        }

        public const int SecurityIdId = 2;
        /// <summary>
        /// As with AccountId, the type's minimum marks an absent value and is excluded from the
        /// valid range.
        /// </summary>
        public const long SecurityIdNullValue = -9223372036854775808L;
        public const long SecurityIdMinValue = -9223372036854775807L;
        public const long SecurityIdMaxValue = 9223372036854775807L;

        public long SecurityId
        {
            get
            {
                // Bytes 4–11; the field follows the 4-byte AccountId with no padding between them.
                return _buffer.Int64GetLittleEndian(_offset + 4);
            }
            set
            {
                _buffer.Int64PutLittleEndian(_offset + 4, value);
            }
        }

        public static string ExtIdMetaAttribute(MetaAttribute metaAttribute)
        {
            switch (metaAttribute) 
            {
                case MetaAttribute.Epoch: return z.eb(410171554);
                case MetaAttribute.TimeUnit: return z.eb(410171605);
                case MetaAttribute.SemanticType: return z.eb(410173348);
            }

            return "";
        }

        public const int ExtIdId = 3;
        public const long ExtIdNullValue = -9223372036854775808L;
        public const long ExtIdMinValue = -9223372036854775807L;
        public const long ExtIdMaxValue = 9223372036854775807L;

        public long ExtId
        {
            get
            {
                // Bytes 12–19.
                return _buffer.Int64GetLittleEndian(_offset + 12);
            }
            set
            {
                _buffer.Int64PutLittleEndian(_offset + 12, value);
            }
        }

        public static string SideMetaAttribute(MetaAttribute metaAttribute)
        {
            switch (metaAttribute) 
            {
                case MetaAttribute.Epoch: return z.eb(410171554);
                case MetaAttribute.TimeUnit: return z.eb(410171605);
                case MetaAttribute.SemanticType: return z.eb(410172414);
            }

            return "";
        }

        public const int SideId = 4;

        public Side Side
        {
            get
            {
                // One byte at offset 20, cast straight to the enum, so a byte matching no defined
                // member still comes back as an unnamed Side value.
                return (Side)_buffer.CharGet(_offset + 20);
            }
            set
            {
                _buffer.CharPut(_offset + 20, (byte)value);
            }
        }

        public static string OrdTypeMetaAttribute(MetaAttribute metaAttribute)
        {
            switch (metaAttribute) 
            {
                case MetaAttribute.Epoch: return z.eb(410171554);
                case MetaAttribute.TimeUnit: return z.eb(410171605);
                case MetaAttribute.SemanticType: return z.eb(410172414);
            }

            return "";
        }

        public const int OrdTypeId = 5;

        public OrdType OrdType
        {
            get
            {
                // Offset 21, right after Side; the same one-byte enum cast applies.
                return (OrdType)_buffer.CharGet(_offset + 21);
            }
            set
            {
                _buffer.CharPut(_offset + 21, (byte)value);
            }
        }

        public static string PriceMetaAttribute(MetaAttribute metaAttribute)
        {
            switch (metaAttribute) 
            {
                case MetaAttribute.Epoch: return z.eb(410171554);
                case MetaAttribute.TimeUnit: return z.eb(410171605);
                case MetaAttribute.SemanticType: return z.eb(410173360);
            }

            return "";
        }

        public const int PriceId = 6;
        /// <summary>
        /// NaN marks no price; since NaN never equals itself, test with double.IsNaN rather than
        /// comparing to PriceNullValue.
        /// </summary>
        public const double PriceNullValue = double.NaN;
        /// <summary>
        /// 4.9E-324 is the smallest positive double, so the stated range excludes zero and negative
        /// values.
        /// </summary>
        public const double PriceMinValue = 4.9E-324d;
        public const double PriceMaxValue = 1.7976931348623157E+308d;

        public double Price
        {
            get
            {
                // Bytes 22–29.
                return _buffer.DoubleGetLittleEndian(_offset + 22);
            }
            set
            {
                _buffer.DoublePutLittleEndian(_offset + 22, value);
            }
        }

        public static string StopPxMetaAttribute(MetaAttribute metaAttribute)
        {
            switch (metaAttribute) 
            {
                case MetaAttribute.Epoch: return z.eb(410171554);
                case MetaAttribute.TimeUnit: return z.eb(410171605);
                case MetaAttribute.SemanticType: return z.eb(410173360);
            }

            return "";
        }

        public const int StopPxId = 7;
        public const double StopPxNullValue = double.NaN;
        public const double StopPxMinValue = 4.9E-324d;
        public const double StopPxMaxValue = 1.7976931348623157E+308d;

        public double StopPx
        {
            get
            {
                // Bytes 30–37.
                return _buffer.DoubleGetLittleEndian(_offset + 30);
            }
            set
            {
                _buffer.DoublePutLittleEndian(_offset + 30, value);
            }
        }

        public static string OrderQtyMetaAttribute(MetaAttribute metaAttribute)
        {
            switch (metaAttribute) 
            {
                case MetaAttribute.Epoch: return z.eb(410171554);
                case MetaAttribute.TimeUnit: return z.eb(410171605);
                case MetaAttribute.SemanticType: return z.eb(410173326);
            }

            return "";
        }

        public const int OrderQtyId = 8;
        public const double OrderQtyNullValue = double.NaN;
        public const double OrderQtyMinValue = 4.9E-324d;
        public const double OrderQtyMaxValue = 1.7976931348623157E+308d;

        public double OrderQty
        {
            get
            {
                // Bytes 38–45.
                return _buffer.DoubleGetLittleEndian(_offset + 38);
            }
            set
            {
                _buffer.DoublePutLittleEndian(_offset + 38, value);
            }
        }

        public static string TimeInForceMetaAttribute(MetaAttribute metaAttribute)
        {
            switch (metaAttribute) 
            {
                case MetaAttribute.Epoch: return z.eb(410171554);
                case MetaAttribute.TimeUnit: return z.eb(410171605);
                case MetaAttribute.SemanticType: return z.eb(410172414);
            }

            return "";
        }

        public const int TimeInForceId = 9;

        public TimeInForce TimeInForce
        {
            get
            {
                // Offset 46, the third one-byte enum field.
                return (TimeInForce)_buffer.CharGet(_offset + 46);
            }
            set
            {
                _buffer.CharPut(_offset + 46, (byte)value);
            }
        }

        public static string ExpiryDateMetaAttribute(MetaAttribute metaAttribute)
        {
            switch (metaAttribute) 
            {
                case MetaAttribute.Epoch: return z.eb(410171554);
                case MetaAttribute.TimeUnit: return z.eb(410171605);
                // ExpiryDate has no semantic type entry, unlike the fields before it.
                case MetaAttribute.SemanticType: return "";
            }

            return "";
        }

        public const int ExpiryDateId = 10;
        /// <summary>
        /// 65535 marks no date, leaving 0–65534 as valid values.
        /// </summary>
        public const ushort ExpiryDateNullValue = (ushort)65535;
        public const ushort ExpiryDateMinValue = (ushort)0;
        public const ushort ExpiryDateMaxValue = (ushort)65534;

        public ushort ExpiryDate
        {
            get
            {
                // Bytes 47–48.
                return _buffer.Uint16GetLittleEndian(_offset + 47);
            }
            set
            {
                _buffer.Uint16PutLittleEndian(_offset + 47, value);
            }
        }

        public static string EcnMetaAttribute(MetaAttribute metaAttribute)
        {
            switch (metaAttribute) 
            {
                case MetaAttribute.Epoch: return z.eb(410171554);
                case MetaAttribute.TimeUnit: return z.eb(410171605);
                case MetaAttribute.SemanticType: return z.eb(410173326);
            }

            return "";
        }

        public const int EcnId = 11;
        /// <summary>
        /// 255 marks an absent value, leaving 0–254 as valid.
        /// </summary>
        public const byte EcnNullValue = (byte)255;
        public const byte EcnMinValue = (byte)0;
        public const byte EcnMaxValue = (byte)254;

        public byte Ecn
        {
            get
            {
                // Offset 49, the last byte of the fixed block.
                return _buffer.Uint8Get(_offset + 49);
            }
            set
            {
                _buffer.Uint8Put(_offset + 49, value);
            }
        }

        public static string OCOGroupMetaAttribute(MetaAttribute metaAttribute)
        {
            switch (metaAttribute) 
            {
                case MetaAttribute.Epoch: return z.eb(410171554);
                case MetaAttribute.TimeUnit: return z.eb(410171605);
                case MetaAttribute.SemanticType: return "";
            }

            return "";
        }

        public const int OCOGroupId = 12;
        public const string OCOGroupCharacterEncoding = "UTF-8";
        /// <summary>
        /// One-byte length prefix, which caps each stored value at 255 bytes.
        /// </summary>
        public const int OCOGroupHeaderSize = 1;

        /// <summary>
        /// Reads the value at the current cursor into dst and returns how many bytes were copied,
        /// which may be fewer than were stored.
        /// </summary>
        public int GetOCOGroup(byte[] dst, int dstOffset, int length)
        {
            int limit = Limit;
            // Makes sure the length byte itself lies inside the buffer before it is read.
            _buffer.CheckLimit(limit + 1);
            int dataLength = _buffer.Uint8Get(limit);
            // Copies no more than the caller has room for; for example, a stored length of 10 with
            // length 4 copies 4 bytes.
            int bytesCopied = Math.Min(length, dataLength);
            // Moves past the whole stored value, not just the copied part, so a short read still
            // leaves the cursor on the next field; in the example above Limit advances by 11.
            // Doing this before GetBytes runs the cursor check over the full value before any
            // copy.
            Limit = limit + 1 + dataLength;
            _buffer.GetBytes(limit + 1, dst, dstOffset, bytesCopied);

            return bytesCopied;
        }

        public int SetOCOGroup(byte[] src, int srcOffset, int length)
        {
            // The prefix is one byte, so a length of 256 or more cannot be recorded.
            if (length > byte.MaxValue) throw new ArgumentOutOfRangeException("length");
            int limit = Limit;
            // Reserves prefix plus data up front, so the cursor check covers the whole write
            // before any byte goes in; for example, Limit 58 and length 5 put the prefix at 58,
            // data at 59–63 and Limit at 64.
            Limit = limit + 1 + length;
            _buffer.Uint8Put(limit, (byte)length);
            _buffer.SetBytes(limit + 1, src, srcOffset, length);

            // Returns the requested length rather than a count read back from the buffer.
            return length;
        }

        public static string CommentMetaAttribute(MetaAttribute metaAttribute)
        {
            switch (metaAttribute) 
            {
                case MetaAttribute.Epoch: return z.eb(410171554);
                case MetaAttribute.TimeUnit: return z.eb(410171605);
                case MetaAttribute.SemanticType: return "";
            }

            return "";
        }

        public const int CommentId = 13;
        public const string CommentCharacterEncoding = "UTF-8";
        public const int CommentHeaderSize = 1;

        /// <summary>
        /// Same layout and cursor rules as GetOCOGroup; it reads wherever Limit points, which is
        /// the Comment field only after OCOGroup has been read first.
        /// </summary>
        public int GetComment(byte[] dst, int dstOffset, int length)
        {
            int limit = Limit;
            _buffer.CheckLimit(limit + 1);
            int dataLength = _buffer.Uint8Get(limit);
            int bytesCopied = Math.Min(length, dataLength);
            Limit = limit + 1 + dataLength;
            _buffer.GetBytes(limit + 1, dst, dstOffset, bytesCopied);

            return bytesCopied;
        }

        /// <summary>
        /// Same rules as SetOCOGroup and must be called after it; writing Comment first would put
        /// its bytes where a reader expects OCOGroup.
        /// </summary>
        public int SetComment(byte[] src, int srcOffset, int length)
        {
            if (length > byte.MaxValue) throw new ArgumentOutOfRangeException("length");
            int limit = Limit;
            Limit = limit + 1 + length;
            _buffer.Uint8Put(limit, (byte)length);
            _buffer.SetBytes(limit + 1, src, srcOffset, length);

            return length;
        }
    }
}
#pragma warning restore 1591
