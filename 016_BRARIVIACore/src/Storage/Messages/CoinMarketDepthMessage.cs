/*
 * Reads and writes one fixed 25-byte market-depth record directly in a DirectBuffer, with no
 * repeating groups or variable-length data. Call WrapForEncode or WrapForDecode first: each sets
 * the buffer and the block's start offset, and every field accessor then reads or writes
 * little-endian bytes at that offset plus a fixed position. Time takes bytes 0–7, Type byte 8,
 * Price bytes 9–16 and Volume bytes 17–24.
 */
using System;
using BRARIVIA.Core.Sbe;

namespace BRARIVIA.Core.Storage.Messages
{
    public sealed class CoinMarketDepthMessage : ISbeMessage
    {
        public const ushort Block_Length = (ushort)25;
        public const ushort Template_Id = (ushort)131;
        public const ushort Schema_Id = (ushort)1;
        public const ushort Schema_Version = (ushort)1;
        public const string Semantic_Type = "";

        private readonly CoinMarketDepthMessage _parentMessage;
        private DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        /// <summary>
        /// Holds the writer's block length when decoding, so Limit moves past the whole block even
        /// if it is not 25 bytes.
        /// </summary>
        private int _actingBlockLength;
        private int _actingVersion;

        public CoinMarketDepthMessage()
        {
            _parentMessage = this;
        }

        /// <summary>
        /// Makes a buffer of headerSize plus 25 bytes and puts the block right after the header
        /// space; for example, headerSize 8 gives a 33-byte buffer with fields at 8–32. The header
        /// bytes are not written here.
        /// </summary>
        public CoinMarketDepthMessage(int headerSize) : this()
        {
            WrapForEncode(new DirectBuffer(headerSize + BlockLength), headerSize);
        }

        public ushort BlockLength
        {
            get { return (ushort)25; }
        }

        public ushort TemplateId
        {
            get { return (ushort)131; }
        }

        public ushort SchemaId
        {
            get { return (ushort)1; }
        }

        public ushort SchemaVersion
        {
            get { return (ushort)1; }
        }

        public string SemanticType
        {
            get { return string.Empty; }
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
            // Limit marks the end of the block, and setting it runs CheckLimit, so a buffer too
            // small for the block is caught at wrap time.
            Limit = offset + _actingBlockLength;
        }

        public void WrapForDecode(DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = actingBlockLength;
            _actingVersion = actingVersion;
            Limit = offset + _actingBlockLength;
        }

        /// <summary>
        /// Bytes from the block start to Limit; this is 25 right after an encode wrap.
        /// </summary>
        public int Size
        {
            get { return _limit - _offset; }
        }

        public int Limit
        {
            get { return _limit; }
            set { _buffer.CheckLimit(value); _limit = value; }
        }

        /// <summary>
        /// The null sentinel is long.MinValue, so the valid range begins one above it.
        /// </summary>
        public const long TimeNullValue = -9223372036854775808L;
        public const long TimeMinValue = -9223372036854775807L;
        public const long TimeMaxValue = 9223372036854775807L;

        /// <summary>
        /// Time event occurred as ticks in UTC timezone
        /// </summary>
        public long Time
        {
            get { return _buffer.Int64GetLittleEndian(_offset + 0); }
            set { _buffer.Int64PutLittleEndian(_offset + 0, value); }
        }

        /// <summary>
        /// Stored as one byte; the cast does no validation, so an unknown byte value decodes as an
        /// unnamed enum value.
        /// </summary>
        public MarketDepthTypes Type
        {
            get { return (MarketDepthTypes)_buffer.Uint8Get(_offset + 8); }
            set { _buffer.Uint8Put(_offset + 8, (byte)value); }
        }

        /// <summary>
        /// The null sentinel is ulong.MaxValue, so valid prices end one below it.
        /// </summary>
        public const ulong PriceNullValue = 18446744073709551615UL;
        public const ulong PriceMinValue = 0UL;
        public const ulong PriceMaxValue = 18446744073709551614UL;

        /// <summary>
        /// A price level of snapshot
        /// </summary>
        public ulong Price
        {
            get { return _buffer.Uint64GetLittleEndian(_offset + 9); }
            set { _buffer.Uint64PutLittleEndian(_offset + 9, value); }
        }

        public const ulong VolumeNullValue = 18446744073709551615UL;
        public const ulong VolumeMinValue = 0UL;
        public const ulong VolumeMaxValue = 18446744073709551614UL;

        /// <summary>
        /// A volume level of snapshot
        /// </summary>
        public ulong Volume
        {
            // Bytes 17–24, the last eight of the 25-byte block.
            get { return _buffer.Uint64GetLittleEndian(_offset + 17); }
            set { _buffer.Uint64PutLittleEndian(_offset + 17, value); }
        }
    }
}
