/*
 * Encodes and decodes, in place on a DirectBuffer, a request record made of a 53-byte fixed block
 * followed by one variable-length Expression field. The fixed block holds four 64-bit integers, a
 * byte, another 64-bit integer and three 32-bit integers, packed back to back with no padding. A
 * wrap call sets Limit to the end of the fixed block. The Expression accessors then read or write
 * at Limit and move it past the field, so the block must be wrapped first and Expression handled
 * once per record. Size grows to cover Expression once it has been written or read.
 */
using System;
using BRARIVIA.Core.Sbe;

namespace BRARIVIA.Core.Server.MarketData
{
    public sealed class SpreadCandlesMarketDataRequestMessage : ISbeMessage
    {
        /// <summary>
        /// 4×8 + 1 + 8 + 3×4 = 53; the Expression field is not counted here and is placed after
        /// this block.
        /// </summary>
        public const ushort Block_Length = (ushort)53;
        public const ushort Template_Id = (ushort)16;
        public const ushort Schema_Id = (ushort)1;
        public const ushort Schema_Version = (ushort)1;
        public const string Semantic_Type = "";

        private readonly SpreadCandlesMarketDataRequestMessage _parentMessage;
        private BRARIVIA.Core.Sbe.DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;

        public SpreadCandlesMarketDataRequestMessage()
        {
            this._parentMessage = this;
        }

        /// <summary>
        /// The allocated buffer holds only the header space and the fixed block, headerSize + 53
        /// bytes, with no room counted for Expression.
        /// </summary>
        public SpreadCandlesMarketDataRequestMessage(int headerSize)
          : this()
        {
            this.WrapForEncode(new BRARIVIA.Core.Sbe.DirectBuffer(headerSize + 53), headerSize);
        }

        public ushort BlockLength => 53;

        public ushort TemplateId => 16;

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
            this.Limit = offset + this._actingBlockLength;
        }

        /// <summary>
        /// Limit is set from the caller's actingBlockLength, so GetExpression starts reading right
        /// after the block as given, not necessarily after 53 bytes.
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

        public long RequestId
        {
            get => this._buffer.Int64GetLittleEndian(this._offset + 0);
            set => this._buffer.Int64PutLittleEndian(this._offset + 0, value);
        }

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

        /// <summary>
        /// Single unsigned byte at offset 32, which moves every following field off an 8-byte
        /// boundary.
        /// </summary>
        public byte CandleType
        {
            get => this._buffer.Uint8Get(this._offset + 32);
            set => this._buffer.Uint8Put(this._offset + 32, value);
        }

        /// <summary>
        /// 255 is the null marker, leaving 0 to 254 as valid values.
        /// </summary>
        public const byte CandleTypeNullValue = byte.MaxValue;
        public const byte CandleTypeMinValue = 0;
        public const byte CandleTypeMaxValue = 254;

        public long TimeFrame
        {
            // TimeFrame sits at offset 33, straight after the one-byte CandleType, so it spans
            // bytes 33 to 40.
            get => this._buffer.Int64GetLittleEndian(this._offset + 33);
            set => this._buffer.Int64PutLittleEndian(this._offset + 33, value);
        }

        public const long TimeFrameNullValue = long.MinValue;
        public const long TimeFrameMinValue = -9223372036854775807;
        public const long TimeFrameMaxValue = 9223372036854775807;

        /// <summary>
        /// The three 32-bit fields take offsets 41, 45 and 49 and end at byte 53, the block length;
        /// their null marker is int.MinValue.
        /// </summary>
        public int ProveValue
        {
            get => this._buffer.Int32GetLittleEndian(this._offset + 41);
            set => this._buffer.Int32PutLittleEndian(this._offset + 41, value);
        }

        public const int ProveValueNullValue = int.MinValue;
        public const int ProveValueMinValue = -2147483647;
        public const int ProveValueMaxValue = int.MaxValue;

        public int TickTrend
        {
            get => this._buffer.Int32GetLittleEndian(this._offset + 45);
            set => this._buffer.Int32PutLittleEndian(this._offset + 45, value);
        }

        public const int TickTrendNullValue = int.MinValue;
        public const int TickTrendMinValue = -2147483647;
        public const int TickTrendMaxValue = int.MaxValue;

        public int TickReversal
        {
            get => this._buffer.Int32GetLittleEndian(this._offset + 49);
            set => this._buffer.Int32PutLittleEndian(this._offset + 49, value);
        }

        public const int TickReversalNullValue = int.MinValue;
        public const int TickReversalMinValue = -2147483647;
        public const int TickReversalMaxValue = int.MaxValue;

        /// <summary>
        /// Reads the 2-byte little-endian length prefix at the current Limit, copies up to length
        /// bytes of the field into dst at dstOffset and returns the number copied.
        /// </summary>
        public int GetExpression(byte[] dst, int dstOffset, int length)
        {
            int limit = this._parentMessage.Limit;
            // Checks that the prefix itself fits before reading it.
            this._buffer.CheckLimit(limit + 2);
            int fieldLength = this._buffer.Uint16GetLittleEndian(limit);
            int bytesToCopy = Math.Min(length, fieldLength);
            // Limit skips the whole field even when fewer bytes are copied: with a prefix of 10
            // and length 4, four bytes are copied and Limit moves on by 12, so the rest of the
            // field cannot be read later. Limit is moved before GetBytes, so the field's end
            // passes through CheckLimit first.
            this._parentMessage.Limit = limit + 2 + fieldLength;
            this._buffer.GetBytes(limit + 2, dst, dstOffset, bytesToCopy);
            return bytesToCopy;
        }

        /// <summary>
        /// Writes length as a 2-byte little-endian prefix at the current Limit, then the bytes from
        /// src starting at srcOffset, and returns length.
        /// </summary>
        public int SetExpression(byte[] src, int srcOffset, int length)
        {
            int limit = this._parentMessage.Limit;
            // Advancing Limit first sends the new end through CheckLimit before any byte is
            // written; with the block wrapped at offset 8, Limit is 61, and a 10-byte expression
            // puts the prefix at 61–62, the data at 63–72 and Limit at 73, making Size 65.
            this._parentMessage.Limit = limit + 2 + length;
            this._buffer.Uint16PutLittleEndian(limit, (ushort)length);
            this._buffer.SetBytes(limit + 2, src, srcOffset, length);
            return length;
        }

        /// <summary>
        /// Writes the whole array; a null src throws NullReferenceException when its Length is
        /// read.
        /// </summary>
        public int SetExpression(byte[] src) => this.SetExpression(src, 0, src.Length);

        /// <summary>
        /// Names the encoding for the Expression bytes; the accessors copy raw bytes and do no
        /// encoding themselves.
        /// </summary>
        public const string ExpressionCharacterEncoding = "UTF-8";
        public const int ExpressionHeaderSize = 2;
    }
}
