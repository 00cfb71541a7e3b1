/*
 * SBE flyweight over a DirectBuffer for template 11 of schema 1. It owns no data: a Wrap call
 * attaches a buffer and offset, and each property then reads or writes little-endian integers at a
 * fixed offset from that point. WrapForEncode uses the message's own block length and version,
 * while WrapForDecode takes them from the caller. Both set Limit, whose setter checks the value
 * against the buffer before storing it. Each field has a null sentinel equal to its type's
 * minimum, with the valid range starting one above it.
 */
using BRARIVIA.Core.Sbe;

namespace BRARIVIA.Core.Server.MarketData
{
    public sealed class AgressiveTradesMarketDataRequestMessage : ISbeMessage
    {
        /// <summary>
        /// The 52 bytes hold four int64 fields at 0 to 31, the int32 Luft at 32 to 35, and two
        /// int64 fields at 36 to 51, with no padding.
        /// </summary>
        public const ushort Block_Length = (ushort) 52;
        public const ushort Template_Id = (ushort) 11;
        public const ushort Schema_Id = (ushort) 1;
        public const ushort Schema_Version = (ushort) 1;
        public const string Semantic_Type = "";

        private readonly AgressiveTradesMarketDataRequestMessage _parentMessage;
        private DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingBlockLength;
        private int _actingVersion;

        /// <summary>
        /// No buffer is attached here, so a Wrap call must come before any field, Limit or Size
        /// access.
        /// </summary>
        public AgressiveTradesMarketDataRequestMessage()
        {
            _parentMessage = this;
        }

        /// <summary>
        /// Allocates headerSize + 52 bytes and places the body after the header; for example,
        /// headerSize 8 gives a 60-byte buffer, body bytes 8 to 59 and Limit 60.
        /// </summary>
        public AgressiveTradesMarketDataRequestMessage(int headerSize) : this()
        {
            WrapForEncode(new DirectBuffer(headerSize + Block_Length), headerSize);
        }

        public ushort BlockLength
        {
            get => (ushort) 52;
        }

        public ushort TemplateId
        {
            get => (ushort) 11;
        }

        public ushort SchemaId
        {
            get => (ushort) 1;
        }

        public ushort SchemaVersion
        {
            get => (ushort) 1;
        }

        public string SemanticType
        {
            get => "";
        }

        public DirectBuffer DirectBuffer
        {
            get => _buffer;
        }

        public int Offset
        {
            get => _offset;
        }

        public void WrapForEncode(DirectBuffer buffer, int offset)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = (int) BlockLength;
            _actingVersion = (int) SchemaVersion;
            Limit = offset + _actingBlockLength;
        }

        /// <summary>
        /// The acting block length comes from the caller, so Limit is offset + actingBlockLength
        /// even when a sender's block differs from 52, while the field offsets below stay fixed.
        /// </summary>
        public void WrapForDecode(
            DirectBuffer buffer,
            int offset,
            int actingBlockLength,
            int actingVersion)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = actingBlockLength;
            _actingVersion = actingVersion;
            Limit = offset + _actingBlockLength;
        }

        public int Size
        {
            // Length of the root block; after WrapForEncode this is 52.
            get => Limit - _offset;
        }

        public int Limit
        {
            get => _limit;
            set
            {
                _buffer.CheckLimit(value);
                _limit = value;
            }
        }

        /// <summary>
        /// long.MinValue marks an absent value, so valid values run from one above it up to
        /// long.MaxValue.
        /// </summary>
        public const long RequestIdNullValue = -9223372036854775808L;

        public const long RequestIdMinValue = -9223372036854775807L;

        public const long RequestIdMaxValue = 9223372036854775807L;

        public long RequestId
        {
            // Reads and writes go straight to the buffer at the offset and are not checked against
            // Limit here.
            get => _buffer.Int64GetLittleEndian(_offset + 0);
            set => _buffer.Int64PutLittleEndian(_offset + 0, value);
        }

        public const long ContractIdNullValue = -9223372036854775808L;

        public const long ContractIdMinValue = -9223372036854775807L;

        public const long ContractIdMaxValue = 9223372036854775807L;

        public long ContractId
        {
            get => _buffer.Int64GetLittleEndian(_offset + 8);
            set => _buffer.Int64PutLittleEndian(_offset + 8, value);
        }

        public const long FromNullValue = -9223372036854775808L;

        public const long FromMinValue = -9223372036854775807L;

        public const long FromMaxValue = 9223372036854775807L;

        public long From
        {
            get => _buffer.Int64GetLittleEndian(_offset + 16);
            set => _buffer.Int64PutLittleEndian(_offset + 16, value);
        }

        public const long ToNullValue = -9223372036854775808L;

        public const long ToMinValue = -9223372036854775807L;

        public const long ToMaxValue = 9223372036854775807L;

        public long To
        {
            get => _buffer.Int64GetLittleEndian(_offset + 24);
            set => _buffer.Int64PutLittleEndian(_offset + 24, value);
        }

        /// <summary>
        /// int.MinValue marks an absent Luft, and valid values start one above it.
        /// </summary>
        public const int LuftNullValue = -2147483648;

        public const int LuftMinValue = -2147483647;

        public const int LuftMaxValue = 2147483647;

        public int Luft
        {
            get => _buffer.Int32GetLittleEndian(_offset + 32);
            set => _buffer.Int32PutLittleEndian(_offset + 32, value);
        }

        public const long MinNullValue = -9223372036854775808L;

        public const long MinMinValue = -9223372036854775807L;

        public const long MinMaxValue = 9223372036854775807L;

        public long Min
        {
            // Starts at 36, right after the 4-byte Luft, so this int64 sits at an offset that is
            // not a multiple of 8.
            get => _buffer.Int64GetLittleEndian(_offset + 36);
            set => _buffer.Int64PutLittleEndian(_offset + 36, value);
        }

        public const long MaxNullValue = -9223372036854775808L;

        public const long MaxMinValue = -9223372036854775807L;

        public const long MaxMaxValue = 9223372036854775807L;

        public long Max
        {
            // The last field, spanning 44 to 51, so it ends exactly at the block length of 52.
            get => _buffer.Int64GetLittleEndian(_offset + 44);
            set => _buffer.Int64PutLittleEndian(_offset + 44, value);
        }
    }
}
