// This part's codec of the simulation server's message OrderCancelRequest (template 46), laid out from what its callers
// read and write (SbeConnector, SbeHelper, SbeSession) and the buffer sizes they give it.
namespace BRARIVIA.Sbe.Messages
{
    using BRARIVIA.Sbe.Base;

    /// <summary>
    /// A request to cancel an order.
    /// </summary>
    public sealed class OrderCancelRequest
    {
        /// <summary>
        /// The 29-byte block holds SecurityId at 0–7, AccountId at 8–11, ExtId at 12–19, OrderId at
        /// 20–27 and OrdType at 28. The 4-byte AccountId shifts every later field off 8-byte
        /// alignment.
        /// </summary>
        public const ushort BLOCK_LENGTH = 29;
        public const ushort TEMPLATE_ID = 46;

        private DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingVersion;

        /// <summary>
        /// Encoding sets Limit to offset + 29. Nothing follows the block, so Size stays 29.
        /// </summary>
        public void WrapForEncode(DirectBuffer buffer, int offset)
        {
            _buffer = buffer;
            _offset = offset;
            _actingVersion = SbeHelper.VERSION;
            Limit = offset + BLOCK_LENGTH;
        }

        /// <summary>
        /// When decoding, Limit follows the block length that was passed in. The fields are still
        /// read at their fixed offsets.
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

        public long SecurityId
        {
            get => _buffer.Int64GetLittleEndian(_offset + 0);
            set => _buffer.Int64PutLittleEndian(_offset + 0, value);
        }

        /// <summary>
        /// AccountId is a 4-byte signed value placed between two 8-byte ids. That is why ExtId
        /// starts at 12, not 16.
        /// </summary>
        public int AccountId
        {
            get => _buffer.Int32GetLittleEndian(_offset + 8);
            set => _buffer.Int32PutLittleEndian(_offset + 8, value);
        }

        public long ExtId
        {
            get => _buffer.Int64GetLittleEndian(_offset + 12);
            set => _buffer.Int64PutLittleEndian(_offset + 12, value);
        }

        public long OrderId
        {
            get => _buffer.Int64GetLittleEndian(_offset + 20);
            set => _buffer.Int64PutLittleEndian(_offset + 20, value);
        }

        /// <summary>
        /// OrdType is the final byte at 28. It is cast to the enum without a range check.
        /// </summary>
        public OrdType OrdType
        {
            get => (OrdType)_buffer.Uint8Get(_offset + 28);
            set => _buffer.Uint8Put(_offset + 28, (byte)value);
        }

    }
}
