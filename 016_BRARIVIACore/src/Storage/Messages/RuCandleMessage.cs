/*
 * Reads and writes one fixed 52-byte candle record directly inside a DirectBuffer, with no
 * separate object holding the values. A caller first calls WrapForEncode or WrapForDecode to point
 * the instance at a buffer and a start offset. Every field property then reads or writes
 * little-endian bytes at a fixed distance from that offset, so one instance can be rewrapped over
 * many records in turn. The constructor that takes a header size allocates its own buffer and
 * wraps it for encoding, leaving the first headerSize bytes free ahead of the body. The constants
 * give each field's null sentinel and valid range.
 */
using System;
using BRARIVIA.Core.Sbe;

namespace BRARIVIA.Core.Storage.Messages
{
    public sealed class RuCandleMessage : ISbeMessage
    {
        /// <summary>
        /// Equals the sum of the field widths: two 8-byte times plus nine 4-byte values make 16 +
        /// 36 = 52, and the last field ends at offset 48 + 4.
        /// </summary>
        public const UInt16 Block_Length = (UInt16)52L;
        public const UInt16 Template_Id = (UInt16)121L;
        public const UInt16 Schema_Id = (UInt16)1L;
        public const UInt16 Schema_Version = (UInt16)1L;
        public const string Semantic_Type = "";
        private readonly RuCandleMessage _parentMessage;

        public RuCandleMessage()
        {
            this._parentMessage = this;
        }

        public RuCandleMessage(Int32 headerSize)
            : this()
        {
            // The buffer is sized so the body fits right after the header: with headerSize 8 it
            // holds 60 bytes and the body occupies bytes 8 to 59.
            this.WrapForEncode(new DirectBuffer(headerSize + 52), headerSize);
        }

        /// <summary>
        /// These instance properties repeat the constants above, and WrapForEncode takes its block
        /// length and version from them.
        /// </summary>
        public UInt16 BlockLength
        {
            get
            {
                return (UInt16)52;
            }
        }

        public UInt16 TemplateId
        {
            get
            {
                return (UInt16)121;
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


        /// <summary>
        /// Each signed field uses its type's minimum as the null sentinel, so the valid range
        /// starts one above it, here at Int64.MinValue + 1.
        /// </summary>
        public const Int64 OpenTimeNullValue = (Int64)(-9223372036854775807L - 1L);

        public const Int64 OpenTimeMinValue = (Int64)(-9223372036854775807L);

        public const Int64 OpenTimeMaxValue = (Int64)9223372036854775807L;

        public const Int64 CloseTimeNullValue = (Int64)(-9223372036854775807L - 1L);

        public const Int64 CloseTimeMinValue = (Int64)(-9223372036854775807L);

        public const Int64 CloseTimeMaxValue = (Int64)9223372036854775807L;

        /// <summary>
        /// Unsigned fields reserve their type's maximum, 4294967295, as null, so the largest real
        /// value is 4294967294 and zero stays valid.
        /// </summary>
        public const UInt32 OpenPriceNullValue = (UInt32)4294967295U;

        public const UInt32 OpenPriceMinValue = (UInt32)0U;

        public const UInt32 OpenPriceMaxValue = (UInt32)4294967294U;

        public const UInt32 HighPriceNullValue = (UInt32)4294967295U;

        public const UInt32 HighPriceMinValue = (UInt32)0U;

        public const UInt32 HighPriceMaxValue = (UInt32)4294967294U;

        public const UInt32 LowPriceNullValue = (UInt32)4294967295U;

        public const UInt32 LowPriceMinValue = (UInt32)0U;

        public const UInt32 LowPriceMaxValue = (UInt32)4294967294U;

        public const UInt32 ClosePriceNullValue = (UInt32)4294967295U;

        public const UInt32 ClosePriceMinValue = (UInt32)0U;

        public const UInt32 ClosePriceMaxValue = (UInt32)4294967294U;

        public const UInt32 VolumeNullValue = (UInt32)4294967295U;

        public const UInt32 VolumeMinValue = (UInt32)0U;

        public const UInt32 VolumeMaxValue = (UInt32)4294967294U;

        public const Int32 TicksNullValue = (Int32)(-2147483647 - 1);

        public const Int32 TicksMinValue = (Int32)(-2147483647);

        public const Int32 TicksMaxValue = (Int32)2147483647;

        public const UInt32 OpenInterestNullValue = (UInt32)4294967295U;

        public const UInt32 OpenInterestMinValue = (UInt32)0U;

        public const UInt32 OpenInterestMaxValue = (UInt32)4294967294U;

        public const UInt32 MinOpenInterestNullValue = (UInt32)4294967295U;

        public const UInt32 MinOpenInterestMinValue = (UInt32)0U;

        public const UInt32 MinOpenInterestMaxValue = (UInt32)4294967294U;

        public const UInt32 MaxOpenInterestNullValue = (UInt32)4294967295U;

        public const UInt32 MaxOpenInterestMinValue = (UInt32)0U;

        public const UInt32 MaxOpenInterestMaxValue = (UInt32)4294967294U;

        /// <summary>
        /// _buffer and _offset are set only by the two wrap methods, so calling a field accessor
        /// before either of them dereferences a null buffer.
        /// </summary>
        private DirectBuffer _buffer;

        private Int32 _offset;

        private Int32 _limit;

        /// <summary>
        /// In WrapForDecode this comes from the caller and may differ from BlockLength; it decides
        /// where Limit lands.
        /// </summary>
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
        /// Encoding uses this type's own block length and schema version, so Limit ends 52 bytes
        /// past the offset; for example, offset 8 gives Limit 60.
        /// </summary>
        public void WrapForEncode(DirectBuffer buffer, Int32 offset)
        {
            this._buffer = buffer;
            this._offset = offset;
            this._actingBlockLength = (Int32)this.BlockLength;
            this._actingVersion = (Int32)this.SchemaVersion;
            this.Limit = offset + this._actingBlockLength;
        }

        /// <summary>
        /// Decoding takes the block length and version from the caller and sets Limit from that
        /// length instead of from 52.
        /// </summary>
        public void WrapForDecode(DirectBuffer buffer, Int32 offset, Int32 actingBlockLength, Int32 actingVersion)
        {
            this._buffer = buffer;
            this._offset = offset;
            this._actingBlockLength = actingBlockLength;
            this._actingVersion = actingVersion;
            this.Limit = offset + this._actingBlockLength;
        }

        /// <summary>
        /// Size is the distance from the record start to Limit, which is 52 after WrapForEncode.
        /// </summary>
        public Int32 Size
        {
            get
            {
                return this._limit - this._offset;
            }
        }

        /// <summary>
        /// The setter hands the new end to the buffer's CheckLimit before storing it, so any check
        /// the buffer makes runs at wrap time rather than on a later field access.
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

        /// <summary>
        /// OpenTime and CloseTime occupy bytes 0 to 7 and 8 to 15 of the body, written
        /// little-endian through the buffer's explicit little-endian calls.
        /// </summary>
        public Int64 OpenTime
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

        public Int64 CloseTime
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
        /// The four prices sit back to back at offsets 16, 20, 24 and 28, each a 4-byte unsigned
        /// value.
        /// </summary>
        public UInt32 OpenPrice
        {
            get
            {
                return (UInt32)this._buffer.Uint32GetLittleEndian(this._offset + 16);
            }
            set
            {
                this._buffer.Uint32PutLittleEndian(this._offset + 16, value);
            }
        }

        public UInt32 HighPrice
        {
            get
            {
                return (UInt32)this._buffer.Uint32GetLittleEndian(this._offset + 20);
            }
            set
            {
                this._buffer.Uint32PutLittleEndian(this._offset + 20, value);
            }
        }

        public UInt32 LowPrice
        {
            get
            {
                return (UInt32)this._buffer.Uint32GetLittleEndian(this._offset + 24);
            }
            set
            {
                this._buffer.Uint32PutLittleEndian(this._offset + 24, value);
            }
        }

        public UInt32 ClosePrice
        {
            get
            {
                return (UInt32)this._buffer.Uint32GetLittleEndian(this._offset + 28);
            }
            set
            {
                this._buffer.Uint32PutLittleEndian(this._offset + 28, value);
            }
        }

        public UInt32 Volume
        {
            get
            {
                return (UInt32)this._buffer.Uint32GetLittleEndian(this._offset + 32);
            }
            set
            {
                this._buffer.Uint32PutLittleEndian(this._offset + 32, value);
            }
        }

        /// <summary>
        /// Ticks is the one signed 32-bit field in the candle, so its null is Int32.MinValue rather
        /// than the unsigned maximum.
        /// </summary>
        public Int32 Ticks
        {
            get
            {
                return this._buffer.Int32GetLittleEndian(this._offset + 36);
            }
            set
            {
                this._buffer.Int32PutLittleEndian(this._offset + 36, value);
            }
        }

        /// <summary>
        /// The three open interest fields fill the last 12 bytes at offsets 40, 44 and 48, ending
        /// exactly at the 52-byte block length.
        /// </summary>
        public UInt32 OpenInterest
        {
            get
            {
                return (UInt32)this._buffer.Uint32GetLittleEndian(this._offset + 40);
            }
            set
            {
                this._buffer.Uint32PutLittleEndian(this._offset + 40, value);
            }
        }

        public UInt32 MinOpenInterest
        {
            get
            {
                return (UInt32)this._buffer.Uint32GetLittleEndian(this._offset + 44);
            }
            set
            {
                this._buffer.Uint32PutLittleEndian(this._offset + 44, value);
            }
        }

        public UInt32 MaxOpenInterest
        {
            get
            {
                return (UInt32)this._buffer.Uint32GetLittleEndian(this._offset + 48);
            }
            set
            {
                this._buffer.Uint32PutLittleEndian(this._offset + 48, value);
            }
        }
    }
}
