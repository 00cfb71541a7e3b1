/*
 * Lays out a fixed 49-byte block over a DirectBuffer and reads or writes each field in place at a
 * fixed byte offset from the wrapped start, with multi-byte fields in little-endian order. A
 * caller first calls WrapForEncode or WrapForDecode, because every field property reads _buffer
 * and _offset as those calls set them. Limit marks where the block ends and Size is its span from
 * Offset. The static per-field MetaAttribute methods need no wrap, and the constants give each
 * field's id and its null, minimum and maximum values.
 */
using System;
using BRARIVIA.Sbe.Base;

namespace BRARIVIA.Sbe.Messages
{
    public sealed class MarketDataOIIncrementalRefreshSingle
    {
        /// <summary>
        /// Field widths add up to this length, 8+8+8+8+8+1+8 = 49, so OpenInterest at offset 41
        /// ends exactly at the block's end.
        /// </summary>
        public const System.UInt16 BlockLength = (System.UInt16)49;
        public const System.UInt16 TemplateId = (System.UInt16)33;
        public const ushort BLOCK_LENGTH = BlockLength, TEMPLATE_ID = TemplateId; // the names the connector reads them by
        public const System.UInt16 SchemaId = (System.UInt16)1;
        public const System.UInt16 Schema_Version = (System.UInt16)6;
        public const System.String SemanticType = "";

        public const Int32 TransactTimeId = 1;
        /// <summary>
        /// The all-ones pattern is reserved as the null marker, which is why the maximum stops one
        /// below it.
        /// </summary>
        public const UInt64 TransactTimeNullValue = 0xFFFFFFFFFFFFFFFFUL;
        public const UInt64 TransactTimeMinValue = 0x0UL;
        public const UInt64 TransactTimeMaxValue = 0xfffffffffffffffeUL;

        public const Int32 PriceId = 2;
        /// <summary>
        /// NaN is the null marker and never equals itself, so a null Price is detected with
        /// double.IsNaN, not by comparing with this constant.
        /// </summary>
        public const Double PriceNullValue = System.Double.NaN;
        /// <summary>
        /// double.Epsilon is the smallest positive double, so the stated range excludes zero and
        /// negatives.
        /// </summary>
        public const Double PriceMinValue = double.Epsilon;
        public const Double PriceMaxValue = double.MaxValue;

        public const Int32 VolumeId = 3;
        public const Double VolumeNullValue = System.Double.NaN;
        public const Double VolumeMinValue = double.Epsilon;
        public const Double VolumeMaxValue = double.MaxValue;

        public const Int32 SecurityIdId = 4;
        /// <summary>
        /// Int64.MinValue is reserved as null, so the valid range starts one above it.
        /// </summary>
        public const Int64 SecurityIdNullValue = -9223372036854775808L;
        public const Int64 SecurityIdMinValue = -9223372036854775807L;
        public const Int64 SecurityIdMaxValue = 9223372036854775807L;

        public const Int32 TradeIdId = 5;
        public const Int64 TradeIdNullValue = -9223372036854775808L;
        public const Int64 TradeIdMinValue = -9223372036854775807L;
        public const Int64 TradeIdMaxValue = 9223372036854775807L;

        /// <summary>
        /// Side is a one-byte enum, so it has an id but no null, minimum or maximum constants.
        /// </summary>
        public const Int32 SideId = 6;

        public const Int32 OpenInterestId = 7;
        public const Double OpenInterestNullValue = System.Double.NaN;
        public const Double OpenInterestMinValue = double.Epsilon;
        public const Double OpenInterestMaxValue = double.MaxValue;

        private readonly MarketDataOIIncrementalRefreshSingle _parentMessage;
        private DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        /// <summary>
        /// Block length in effect for this wrap: fixed at 49 by WrapForEncode, taken from the
        /// caller by WrapForDecode.
        /// </summary>
        private int _actingBlockLength;
        private int _actingVersion;

        public MarketDataOIIncrementalRefreshSingle()
        {
            _parentMessage = this;
        }

        public int Offset { get { return _offset; } }

        /// <summary>
        /// Ignores whatever the buffer already holds and fixes block length 49 and version 6;
        /// wrapping at offset 100 gives Limit 149 and Size 49.
        /// </summary>
        public void WrapForEncode(DirectBuffer buffer, int offset)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = 49;
            _actingVersion = 6;
            Limit = offset + _actingBlockLength;
        }

        /// <summary>
        /// Only Limit depends on the caller's block length, while field offsets stay fixed; offset
        /// 0 with actingBlockLength 52 gives Limit 52 and Size 52.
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
                // The new limit goes through the buffer's CheckLimit before it is stored in
                // _limit.
                _buffer.CheckLimit(value);
                _limit = value;
            }
        }

        /// <summary>
        /// Static and buffer-free: Epoch, TimeUnit and SemanticType each map to the string
        /// StringDecryptor.Decrypt returns for that case's number, and any other attribute falls
        /// through to an empty string.
        /// </summary>
        public static string TransactTimeMetaAttribute(MetaAttribute metaAttribute)
        {
            switch (metaAttribute)
            {
                case MetaAttribute.Epoch: return StringDecryptor.Decrypt(410171554);
                case MetaAttribute.TimeUnit: return StringDecryptor.Decrypt(410171605);
                case MetaAttribute.SemanticType: return StringDecryptor.Decrypt(410173278);
            }
            
            return "";
        }

        public UInt64 TransactTime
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


        public static string PriceMetaAttribute(MetaAttribute metaAttribute)
        {
            switch (metaAttribute)
            {
                case MetaAttribute.Epoch: return StringDecryptor.Decrypt(410171554);
                case MetaAttribute.TimeUnit: return StringDecryptor.Decrypt(410171605);
                case MetaAttribute.SemanticType: return StringDecryptor.Decrypt(410173360);
            }
            
            return "";
        }

        public Double Price
        {
            get
            {
                // Bytes 8 to 15; the null marker reads back as NaN.
                return _buffer.DoubleGetLittleEndian(_offset + 8);
            }
            set
            {
                _buffer.DoublePutLittleEndian(_offset + 8, value);
            }
        }


        public static string VolumeMetaAttribute(MetaAttribute metaAttribute)
        {
            switch (metaAttribute)
            {
                case MetaAttribute.Epoch: return StringDecryptor.Decrypt(410171554);
                case MetaAttribute.TimeUnit: return StringDecryptor.Decrypt(410171605);
                case MetaAttribute.SemanticType: return StringDecryptor.Decrypt(410173326);
            }
            
            return "";
        }

        public Double Volume
        {
            get
            {
                // Bytes 16 to 23.
                return _buffer.DoubleGetLittleEndian(_offset + 16);
            }
            set
            {
                _buffer.DoublePutLittleEndian(_offset + 16, value);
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
                // Bytes 24 to 31.
                return _buffer.Int64GetLittleEndian(_offset + 24);
            }
            set
            {
                _buffer.Int64PutLittleEndian(_offset + 24, value);
            }
        }


        public static string TradeIdMetaAttribute(MetaAttribute metaAttribute)
        {
            switch (metaAttribute)
            {
                case MetaAttribute.Epoch: return StringDecryptor.Decrypt(410171554);
                case MetaAttribute.TimeUnit: return StringDecryptor.Decrypt(410171605);
                case MetaAttribute.SemanticType: return StringDecryptor.Decrypt(410173326);
            }
            
            return "";
        }

        public Int64 TradeId
        {
            get
            {
                // Bytes 32 to 39.
                return _buffer.Int64GetLittleEndian(_offset + 32);
            }
            set
            {
                _buffer.Int64PutLittleEndian(_offset + 32, value);
            }
        }


        public static string SideMetaAttribute(MetaAttribute metaAttribute)
        {
            switch (metaAttribute)
            {
                case MetaAttribute.Epoch: return StringDecryptor.Decrypt(410171554);
                case MetaAttribute.TimeUnit: return StringDecryptor.Decrypt(410171605);
                case MetaAttribute.SemanticType: return StringDecryptor.Decrypt(410173326);
            }
            
            return "";
        }

        public AggressorSide Side
        {
            get
            {
                // The single byte at 40 is cast straight to AggressorSide, so a byte that matches
                // no member comes back as that raw number.
                return (AggressorSide)_buffer.Uint8Get(_offset + 40);
            }
            set
            {
                _buffer.Uint8Put(_offset + 40, (byte)value);
            }
        }


        public static string OpenInterestMetaAttribute(MetaAttribute metaAttribute)
        {
            switch (metaAttribute)
            {
                case MetaAttribute.Epoch: return StringDecryptor.Decrypt(410171554);
                case MetaAttribute.TimeUnit: return StringDecryptor.Decrypt(410171605);
                case MetaAttribute.SemanticType: return StringDecryptor.Decrypt(410173326);
            }
            
            return "";
        }

        public Double OpenInterest
        {
            get
            {
                // Starts at 41, right after the one-byte Side, so this double is not 8-byte
                // aligned and covers bytes 41 to 48.
                return _buffer.DoubleGetLittleEndian(_offset + 41);
            }
            set
            {
                _buffer.DoublePutLittleEndian(_offset + 41, value);
            }
        }
    }
}
