/*
 * Lays out a fixed 18-byte block over a DirectBuffer and reads or writes its four fields in place
 * at fixed offsets from the wrapped start. WrapForEncode (block length 18, version 6) or
 * WrapForDecode (length and version from the caller) must run before any field property, since
 * each one reads _buffer and _offset. Limit gives the block's end and Size its span from Offset.
 * The static MetaAttribute methods return per-field strings without touching the buffer.
 */
using System;
using BRARIVIA.Sbe.Base;

namespace BRARIVIA.Sbe.Messages
{
    public sealed class MarketDataRequest
    {
        /// <summary>
        /// Field widths add up to this length, 8+8+1+1 = 18: RequestId, SecurityId, then two
        /// one-byte enums.
        /// </summary>
        public const System.UInt16 BlockLength = (System.UInt16)18;
        public const System.UInt16 TemplateId = (System.UInt16)23;
        public const ushort BLOCK_LENGTH = BlockLength, TEMPLATE_ID = TemplateId; // the names the connector reads them by
        public const System.UInt16 SchemaId = (System.UInt16)1;
        public const System.UInt16 Schema_Version = (System.UInt16)6;
        public const System.String SemanticType = "";

        public const Int32 RequestIdId = 1;
        /// <summary>
        /// The all-ones value is the null marker, so the maximum is one below it.
        /// </summary>
        public const UInt64 RequestIdNullValue = 0xFFFFFFFFFFFFFFFFUL;
        public const UInt64 RequestIdMinValue = 0x0UL;
        public const UInt64 RequestIdMaxValue = 0xfffffffffffffffeUL;

        public const Int32 SecurityIdId = 2;
        /// <summary>
        /// Int64.MinValue is reserved as null, and the valid range starts one above it.
        /// </summary>
        public const Int64 SecurityIdNullValue = -9223372036854775808L;
        public const Int64 SecurityIdMinValue = -9223372036854775807L;
        public const Int64 SecurityIdMaxValue = 9223372036854775807L;

        /// <summary>
        /// The two enum fields are one byte each and carry only ids, with no null or range
        /// constants.
        /// </summary>
        public const Int32 IsSubscribeId = 3;

        public const Int32 SubscriptionTypeId = 4;

        private readonly MarketDataRequest _parentMessage;
        private DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;

        public MarketDataRequest()
        {
            _parentMessage = this;
        }

        public int Offset { get { return _offset; } }

        /// <summary>
        /// Fixes block length 18 and version 6; wrapping at offset 40 gives Limit 58 and Size 18.
        /// </summary>
        public void WrapForEncode(DirectBuffer buffer, int offset)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = 18;
            _actingVersion = 6;
            Limit = offset + _actingBlockLength;
        }

        /// <summary>
        /// Field offsets stay fixed whatever actingBlockLength is passed, and only Limit and Size
        /// follow it.
        /// </summary>
        public void WrapForDecode(DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = actingBlockLength;
            _actingVersion = actingVersion;
            Limit = offset + _actingBlockLength;
        }

        public int Size { get { return _limit - _offset; } }

        public int Limit
        {
            get { return _limit; }
            set
            {
                // The limit is handed to the buffer's CheckLimit before it is stored.
                _buffer.CheckLimit(value);
                _limit = value;
            }
        }

        /// <summary>
        /// Epoch, TimeUnit and SemanticType each return StringDecryptor.Decrypt of that case's
        /// number, and any other attribute yields an empty string.
        /// </summary>
        public static string RequestIdMetaAttribute(MetaAttribute metaAttribute)
        {
            switch (metaAttribute)
            {
                case MetaAttribute.Epoch: return StringDecryptor.Decrypt(410171554);
                case MetaAttribute.TimeUnit: return StringDecryptor.Decrypt(410171605);
                case MetaAttribute.SemanticType: return StringDecryptor.Decrypt(410173326);
            }
            
            return "";
        }

        public UInt64 RequestId
        {
            get
            {
                // Bytes 0 to 7 of the block.
                return _buffer.Uint64GetLittleEndian(_offset + 0);
            }
            set
            {
                _buffer.Uint64PutLittleEndian(_offset + 0, value);
            }
        }


        public static string SecurityIdMetaAttribute(MetaAttribute metaAttribute)
        {
            switch (metaAttribute)
            {
                case MetaAttribute.Epoch: return StringDecryptor.Decrypt(410171554);
                case MetaAttribute.TimeUnit: return StringDecryptor.Decrypt(410171605);
                case MetaAttribute.SemanticType: return StringDecryptor.Decrypt(410173326);
            }
            
            return "";
        }

        public Int64 SecurityId
        {
            get
            {
                // Bytes 8 to 15.
                return _buffer.Int64GetLittleEndian(_offset + 8);
            }
            set
            {
                _buffer.Int64PutLittleEndian(_offset + 8, value);
            }
        }


        public static string IsSubscribeMetaAttribute(MetaAttribute metaAttribute)
        {
            switch (metaAttribute)
            {
                case MetaAttribute.Epoch: return StringDecryptor.Decrypt(410171554);
                case MetaAttribute.TimeUnit: return StringDecryptor.Decrypt(410171605);
                case MetaAttribute.SemanticType: return StringDecryptor.Decrypt(410173224);
            }
            
            return "";
        }

        public BooleanType IsSubscribe
        {
            get
            {
                // The byte at 16 is cast directly to BooleanType, so a value outside its members
                // comes back as the raw number.
                return (BooleanType)_buffer.Uint8Get(_offset + 16);
            }
            set
            {
                _buffer.Uint8Put(_offset + 16, (byte)value);
            }
        }


        public static string SubscriptionTypeMetaAttribute(MetaAttribute metaAttribute)
        {
            switch (metaAttribute)
            {
                case MetaAttribute.Epoch: return StringDecryptor.Decrypt(410171554);
                case MetaAttribute.TimeUnit: return StringDecryptor.Decrypt(410171605);
                case MetaAttribute.SemanticType: return StringDecryptor.Decrypt(410172414);
            }
            
            return "";
        }

        public MDSubscriptionType SubscriptionType
        {
            get
            {
                // The final byte, at 17, read through the same direct cast to MDSubscriptionType.
                return (MDSubscriptionType)_buffer.Uint8Get(_offset + 17);
            }
            set
            {
                _buffer.Uint8Put(_offset + 17, (byte)value);
            }
        }
    }
}
