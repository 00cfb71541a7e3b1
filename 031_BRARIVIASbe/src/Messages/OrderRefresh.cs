// This part's codec of the simulation server's message OrderRefresh (template 42), laid out from what its callers
// read and write (SbeConnector, SbeHelper, SbeSession) and the buffer sizes they give it.
namespace BRARIVIA.Sbe.Messages
{
    using BRARIVIA.Sbe.Base;

    /// <summary>
    /// A change of an order's state and unfilled quantity.
    /// </summary>
    public sealed class OrderRefresh
    {
        /// <summary>
        /// The 26-byte block holds ExtId at 0–7, OrderId at 8–15, OrdType at 16, LeavesQty at 17–24
        /// and State at 25.
        /// </summary>
        public const ushort BLOCK_LENGTH = 26;
        public const ushort TEMPLATE_ID = 42;

        private DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingVersion;

        /// <summary>
        /// Encoding moves Limit to offset + 26. Nothing follows the block.
        /// </summary>
        public void WrapForEncode(DirectBuffer buffer, int offset)
        {
            _buffer = buffer;
            _offset = offset;
            _actingVersion = SbeHelper.VERSION;
            Limit = offset + BLOCK_LENGTH;
        }

        /// <summary>
        /// Decoding takes the sender's block length for Limit, while every field keeps its fixed
        /// offset.
        /// </summary>
        public void WrapForDecode(DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            _buffer = buffer;
            _offset = offset;
            _actingVersion = actingVersion;
            Limit = offset + actingBlockLength;
        }

        public int Size => _limit - _offset;

        public int Limit
        {
            get => _limit;
            set
            {
                _buffer.CheckLimit(value);
                _limit = value;
            }
        }

        public long ExtId
        {
            get => _buffer.Int64GetLittleEndian(_offset + 0);
            set => _buffer.Int64PutLittleEndian(_offset + 0, value);
        }

        public long OrderId
        {
            get => _buffer.Int64GetLittleEndian(_offset + 8);
            set => _buffer.Int64PutLittleEndian(_offset + 8, value);
        }

        public OrdType OrdType
        {
            get => (OrdType)_buffer.Uint8Get(_offset + 16);
            set => _buffer.Uint8Put(_offset + 16, (byte)value);
        }

        /// <summary>
        /// LeavesQty is an 8-byte double read from the odd offset 17, right after the one-byte
        /// OrdType.
        /// </summary>
        public double LeavesQty
        {
            get => _buffer.DoubleGetLittleEndian(_offset + 17);
            set => _buffer.DoublePutLittleEndian(_offset + 17, value);
        }

        /// <summary>
        /// State is the last byte of the block. It is cast to the enum without a range check.
        /// </summary>
        public OrdState State
        {
            get => (OrdState)_buffer.Uint8Get(_offset + 25);
            set => _buffer.Uint8Put(_offset + 25, (byte)value);
        }

    }
}
