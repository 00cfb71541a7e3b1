// This part's codec of the simulation server's message MarketDataIncrementalRefreshSingle (template 32), laid out from what its callers
// read and write (SbeConnector, SbeHelper, SbeSession) and the buffer sizes they give it.
namespace BRARIVIA.Sbe.Messages
{
    using BRARIVIA.Sbe.Base;

    /// <summary>
    /// One trade, best bid or best ask of a security.
    /// </summary>
    public sealed class MarketDataIncrementalRefreshSingle
    {
        /// <summary>
        /// The 43-byte fixed block is the fields packed back to back with no padding: TransactTime
        /// 0–7, EntryType 8, SecurityId 9–16, Side 17, Price 18–25, Volume 26–33, Ecn 34 and
        /// TradeId 35–42. The last field ends at 35 + 8 = 43.
        /// </summary>
        public const ushort BLOCK_LENGTH = 43;
        public const ushort TEMPLATE_ID = 32;

        private DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingVersion;

        /// <summary>
        /// Encoding places the block at offset and moves Limit just past it. After this call Size
        /// is 43 and the fields can be set in any order, because each one has a fixed offset.
        /// </summary>
        public void WrapForEncode(DirectBuffer buffer, int offset)
        {
            _buffer = buffer;
            _offset = offset;
            _actingVersion = SbeHelper.VERSION;
            Limit = offset + BLOCK_LENGTH;
        }

        /// <summary>
        /// Decoding takes the block length the sender reported instead of BLOCK_LENGTH. A longer
        /// block from the sender still leaves Limit after all of its bytes, and the properties
        /// below still read their fixed offsets from the start of the block.
        /// </summary>
        public void WrapForDecode(DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            _buffer = buffer;
            _offset = offset;
            _actingVersion = actingVersion;
            Limit = offset + actingBlockLength;
        }

        /// <summary>
        /// Size counts the bytes from the block start to Limit. This message has no group or text,
        /// so Size equals the block length in use, for example 43 after WrapForEncode.
        /// </summary>
        public int Size => _limit - _offset;

        /// <summary>
        /// Every new Limit goes through the buffer's CheckLimit before it is stored, so the wrap
        /// methods also check that the whole block fits the buffer.
        /// </summary>
        public int Limit
        {
            get => _limit;
            set
            {
                _buffer.CheckLimit(value);
                _limit = value;
            }
        }

        public ulong TransactTime
        {
            get => _buffer.Uint64GetLittleEndian(_offset + 0);
            set => _buffer.Uint64PutLittleEndian(_offset + 0, value);
        }

        public MDEntryType EntryType
        {
            // The byte is cast straight to the enum without a range check, so any value 0–255
            // decodes, including values with no named member.
            get => (MDEntryType)_buffer.Uint8Get(_offset + 8);
            set => _buffer.Uint8Put(_offset + 8, (byte)value);
        }

        public long SecurityId
        {
            get => _buffer.Int64GetLittleEndian(_offset + 9);
            set => _buffer.Int64PutLittleEndian(_offset + 9, value);
        }

        public AggressorSide Side
        {
            get => (AggressorSide)_buffer.Uint8Get(_offset + 17);
            set => _buffer.Uint8Put(_offset + 17, (byte)value);
        }

        public double Price
        {
            get => _buffer.DoubleGetLittleEndian(_offset + 18);
            set => _buffer.DoublePutLittleEndian(_offset + 18, value);
        }

        public double Volume
        {
            get => _buffer.DoubleGetLittleEndian(_offset + 26);
            set => _buffer.DoublePutLittleEndian(_offset + 26, value);
        }

        public byte Ecn
        {
            get => _buffer.Uint8Get(_offset + 34);
            set => _buffer.Uint8Put(_offset + 34, value);
        }

        /// <summary>
        /// TradeId is the last field: eight bytes starting at 35, so it ends exactly at
        /// BLOCK_LENGTH.
        /// </summary>
        public long TradeId
        {
            get => _buffer.Int64GetLittleEndian(_offset + 35);
            set => _buffer.Int64PutLittleEndian(_offset + 35, value);
        }

    }
}
