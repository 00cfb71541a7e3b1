/*
 * Reads and writes one fixed 25-byte trade record in place within a DirectBuffer, using the same
 * pattern as the candle record. A wrap method binds the instance to a buffer and offset, and then
 * each property reads or writes little-endian bytes at a fixed distance from that offset. The
 * header-size constructor allocates a buffer with room for the header and wraps it for encoding.
 * The fields are packed with no padding, so the 4-byte Price and Volume start at odd offsets.
 */
using System;
using BRARIVIA.Core.Sbe;

namespace BRARIVIA.Core.Storage.Messages
{
    public sealed class RuCurrencyTradeMessage : ISbeMessage
    {
        /// <summary>
        /// 8 + 8 + 1 + 4 + 4 = 25: two 8-byte values, the one-byte Type, then Price and Volume.
        /// </summary>
        public const UInt16 Block_Length = (UInt16)25L;
        public const UInt16 Template_Id = (UInt16)136L;
        public const UInt16 Schema_Id = (UInt16)1L;
        public const UInt16 Schema_Version = (UInt16)1L;
        public const string Semantic_Type = "";
        private readonly RuCurrencyTradeMessage _parentMessage;

        public RuCurrencyTradeMessage()
        {
            this._parentMessage = this;
        }

        public RuCurrencyTradeMessage(Int32 headerSize)
            : this()
        {
            // With headerSize 8 the buffer is 33 bytes long and the body starts at byte 8.
            this.WrapForEncode(new DirectBuffer(headerSize + 25), headerSize);
        }

        public UInt16 BlockLength
        {
            get
            {
                return (UInt16)25;
            }
        }

        public UInt16 TemplateId
        {
            get
            {
                return (UInt16)136;
            }
        }

        public UInt16 SchemaId
        {
            get
            {
                return (UInt16)1;
            }
        }

        public UInt16 SchemaVersion
        {
            get
            {
                return (UInt16)1;
            }
        }

        public string SemanticType
        {
            get
            {
                return "";
            }
        }


        public const Int64 IdNullValue = (Int64)(-9223372036854775807L - 1L);

        public const Int64 IdMinValue = (Int64)(-9223372036854775807L);

        public const Int64 IdMaxValue = (Int64)9223372036854775807L;

        public const Int64 TimeNullValue = (Int64)(-9223372036854775807L - 1L);

        public const Int64 TimeMinValue = (Int64)(-9223372036854775807L);

        public const Int64 TimeMaxValue = (Int64)9223372036854775807L;

        /// <summary>
        /// Price is signed, unlike the candle prices, so its null is Int32.MinValue and negative
        /// values down to -2147483647 are valid.
        /// </summary>
        public const Int32 PriceNullValue = (Int32)(-2147483647 - 1);

        public const Int32 PriceMinValue = (Int32)(-2147483647);

        public const Int32 PriceMaxValue = (Int32)2147483647;

        /// <summary>
        /// Volume reserves 4294967295 as null, leaving 0 to 4294967294 for real values.
        /// </summary>
        public const UInt32 VolumeNullValue = (UInt32)4294967295U;

        public const UInt32 VolumeMinValue = (UInt32)0U;

        public const UInt32 VolumeMaxValue = (UInt32)4294967294U;

        private DirectBuffer _buffer;

        private Int32 _offset;

        private Int32 _limit;

        private Int32 _actingBlockLength;

        private Int32 _actingVersion;

        public DirectBuffer DirectBuffer
        {
            get
            {
                return this._buffer;
            }
        }

        public Int32 Offset
        {
            get
            {
                return this._offset;
            }
        }

        /// <summary>
        /// Limit becomes offset + 25 here, while decoding uses the block length the caller passes
        /// in.
        /// </summary>
        public void WrapForEncode(DirectBuffer buffer, Int32 offset)
        {
            this._buffer = buffer;
            this._offset = offset;
            this._actingBlockLength = (Int32)this.BlockLength;
            this._actingVersion = (Int32)this.SchemaVersion;
            this.Limit = offset + this._actingBlockLength;
        }

        public void WrapForDecode(DirectBuffer buffer, Int32 offset, Int32 actingBlockLength, Int32 actingVersion)
        {
            this._buffer = buffer;
            this._offset = offset;
            this._actingBlockLength = actingBlockLength;
            this._actingVersion = actingVersion;
            this.Limit = offset + this._actingBlockLength;
        }

        public Int32 Size
        {
            get
            {
                return this._limit - this._offset;
            }
        }

        /// <summary>
        /// The new end goes through the buffer's CheckLimit before being kept, so any check the
        /// buffer makes happens at wrap time.
        /// </summary>
        public Int32 Limit
        {
            get
            {
                return this._limit;
            }
            set
            {
                this._buffer.CheckLimit(value);
                this._limit = value;
            }
        }

        public Int64 Id
        {
            get
            {
                return this._buffer.Int64GetLittleEndian(this._offset);
            }
            set
            {
                this._buffer.Int64PutLittleEndian(this._offset, value);
            }
        }

        public Int64 Time
        {
            get
            {
                return this._buffer.Int64GetLittleEndian(this._offset + 8);
            }
            set
            {
                this._buffer.Int64PutLittleEndian(this._offset + 8, value);
            }
        }

        /// <summary>
        /// Type is stored as a single unsigned byte and cast to and from TradeTypes, so the
        /// setter's (Byte) cast keeps only the low 8 bits of the enum's value.
        /// </summary>
        public TradeTypes Type
        {
            get
            {
                return (TradeTypes)this._buffer.Uint8Get(this._offset + 16);
            }
            set
            {
                this._buffer.Uint8Put(this._offset + 16, (Byte)value);
            }
        }

        /// <summary>
        /// Price starts at offset 17, right after the one-byte Type, so it is not 4-byte aligned
        /// within the body.
        /// </summary>
        public Int32 Price
        {
            get
            {
                return this._buffer.Int32GetLittleEndian(this._offset + 17);
            }
            set
            {
                this._buffer.Int32PutLittleEndian(this._offset + 17, value);
            }
        }

        /// <summary>
        /// Volume occupies bytes 21 to 24, the last four of the 25-byte block.
        /// </summary>
        public UInt32 Volume
        {
            get
            {
                return (UInt32)this._buffer.Uint32GetLittleEndian(this._offset + 21);
            }
            set
            {
                this._buffer.Uint32PutLittleEndian(this._offset + 21, value);
            }
        }
    }
}
