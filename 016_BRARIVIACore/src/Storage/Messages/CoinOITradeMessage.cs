/*
 * Reads and writes a fixed 33-byte trade record with open interest, in place inside a
 * DirectBuffer, as SBE message template 106. Call WrapForEncode or WrapForDecode first to set the
 * buffer, the start offset and the block length; the field properties then read or write
 * little-endian values at fixed positions from that offset. WrapForEncode uses this schema's own
 * block length and version, while WrapForDecode takes them from an already-read header. Limit
 * marks the end of the block and is checked against the buffer when set.
 */
#pragma warning disable 1591

using global::System;
using BRARIVIA.Core.Sbe;

namespace BRARIVIA.Core.Storage.Messages
{
    public sealed class CoinOITradeMessage : ISbeMessage
    {
        /// <summary>
        /// 33 bytes is the sum of the fields: 8 for Time, 1 for Type, 8 for Price, 8 for Volume and
        /// 8 for OpenInterest.
        /// </summary>
        public const ushort Block_Length = 33;

        public const ushort Template_Id = 106;

        public const ushort Schema_Id = 1;

        public const ushort Schema_Version = 1;

        public const string Semantic_Type = "";

        /// <summary>
        /// The null value is long.MinValue, so the valid range starts one above it.
        /// </summary>
        public const long TimeNullValue = -9223372036854775808L;
        public const long TimeMinValue = -9223372036854775807L;
        public const long TimeMaxValue = 9223372036854775807L;

        /// <summary>
        /// The null value is ulong.MaxValue, so the valid range stops one below it.
        /// </summary>
        public const ulong PriceNullValue = 18446744073709551615UL;
        public const ulong PriceMinValue = 0UL;
        public const ulong PriceMaxValue = 18446744073709551614UL;

        public const ulong VolumeNullValue = 18446744073709551615UL;
        public const ulong VolumeMinValue = 0UL;
        public const ulong VolumeMaxValue = 18446744073709551614UL;

        /// <summary>
        /// NaN never compares equal to anything, itself included, so test for this null value with
        /// double.IsNaN.
        /// </summary>
        public const double OpenInterestNullValue = double.NaN;
        public const double OpenInterestMinValue = 4.9E-324d;
        public const double OpenInterestMaxValue = 1.7976931348623157E+308d;

        private readonly CoinOITradeMessage _parentMessage;
        private DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;

        public CoinOITradeMessage()
        {
            _parentMessage = this;
        }

        public CoinOITradeMessage(int headerSize)
            : this()
        {
            // Allocates just enough room for a header plus the block; with headerSize 8 the buffer
            // is 41 bytes and the block covers bytes 8 to 40.
            WrapForEncode(new DirectBuffer(headerSize + Block_Length), headerSize);
        }

        public ushort BlockLength
        {
            get { return Block_Length; }
        }

        public ushort TemplateId
        {
            get { return Template_Id; }
        }

        public ushort SchemaId
        {
            get { return Schema_Id; }
        }

        public ushort SchemaVersion
        {
            get { return Schema_Version; }
        }

        public string SemanticType
        {
            get { return Semantic_Type; }
        }

        public DirectBuffer DirectBuffer
        {
            get { return _buffer; }
        }

        public int Offset
        {
            get { return _offset; }
        }

        public void WrapForEncode(DirectBuffer buffer, int offset)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = BlockLength;
            _actingVersion = SchemaVersion;
            // Setting Limit through the property runs CheckLimit, so the buffer must hold the
            // whole block.
            Limit = offset + _actingBlockLength;
        }

        public void WrapForDecode(DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = actingBlockLength;
            _actingVersion = actingVersion;
            // The acting block length comes from the header and may differ from 33, so Limit and
            // Size follow the length the sender wrote.
            Limit = offset + _actingBlockLength;
        }

        public int Size
        {
            // Right after either wrap this equals the acting block length.
            get { return _limit - _offset; }
        }

        public int Limit
        {
            get { return _limit; }

            set
            {
                _buffer.CheckLimit(value);
                _limit = value;
            }
        }

        public long Time
        {
            get { return _buffer.Int64GetLittleEndian(_offset + 0); }
            set { _buffer.Int64PutLittleEndian(_offset + 0, value); }
        }

        public TradeTypes Type
        {
            get 
            { 
                // One byte at offset 8, right after the 8-byte Time, cast straight to the enum.
                return (TradeTypes)_buffer.Uint8Get(_offset + 8);
            }

            set { _buffer.Uint8Put(_offset + 8, (byte)value); }
        }

        public ulong Price
        {
            get { return _buffer.Uint64GetLittleEndian(_offset + 9); }
            set { _buffer.Uint64PutLittleEndian(_offset + 9, value); }
        }

        public ulong Volume
        {
            get { return _buffer.Uint64GetLittleEndian(_offset + 17); }
            set { _buffer.Uint64PutLittleEndian(_offset + 17, value); }
        }

        public double OpenInterest
        {
            // Bytes 25 to 32 are the last eight bytes of the 33-byte block.
            get { return _buffer.DoubleGetLittleEndian(_offset + 25); }
            set { _buffer.DoublePutLittleEndian(_offset + 25, value); }
        }
    }
}
#pragma warning restore 1591
