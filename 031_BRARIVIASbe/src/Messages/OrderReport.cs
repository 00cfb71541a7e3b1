// This part's codec of the simulation server's message OrderReport (template 41), laid out from what its callers
// read and write (SbeConnector, SbeHelper, SbeSession) and the buffer sizes they give it.
namespace BRARIVIA.Sbe.Messages
{
    using BRARIVIA.Sbe.Base;

    /// <summary>
    /// An order as the server holds it, then its OCO group and comment as length-prefixed texts.
    /// </summary>
    public sealed class OrderReport
    {
        /// <summary>
        /// The 75-byte block holds AccountId 0–3, SecurityId 4–11, Time 12–19, ExtId 20–27, OrderId
        /// 28–35, Side 36, OrdType 37, Price 38–45, StopPx 46–53, OrderQty 54–61, LeavesQty 62–69,
        /// TimeInForce 70, State 71 and Ecn 72. No property reads or writes bytes 73–74, yet the
        /// texts still start at 75.
        /// </summary>
        public const ushort BLOCK_LENGTH = 75;
        public const ushort TEMPLATE_ID = 41;

        private DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingVersion;

        /// <summary>
        /// Encoding sets Limit to offset + 75, where SetOCOGroup will write.
        /// </summary>
        public void WrapForEncode(DirectBuffer buffer, int offset)
        {
            _buffer = buffer;
            _offset = offset;
            _actingVersion = SbeHelper.VERSION;
            Limit = offset + BLOCK_LENGTH;
        }

        /// <summary>
        /// Decoding sets Limit from the length the sender reported, so the first text getter starts
        /// after the sender's full block.
        /// </summary>
        public void WrapForDecode(DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            _buffer = buffer;
            _offset = offset;
            _actingVersion = actingVersion;
            Limit = offset + actingBlockLength;
        }

        /// <summary>
        /// Size includes both texts once they are read or written. For example, a 2-byte OCO group
        /// and an empty comment give 75 + 3 + 1 = 79.
        /// </summary>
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

        public int AccountId
        {
            get => _buffer.Int32GetLittleEndian(_offset + 0);
            set => _buffer.Int32PutLittleEndian(_offset + 0, value);
        }

        public long SecurityId
        {
            get => _buffer.Int64GetLittleEndian(_offset + 4);
            set => _buffer.Int64PutLittleEndian(_offset + 4, value);
        }

        /// <summary>
        /// Time is an unsigned 64-bit value at 12, read little-endian.
        /// </summary>
        public ulong Time
        {
            get => _buffer.Uint64GetLittleEndian(_offset + 12);
            set => _buffer.Uint64PutLittleEndian(_offset + 12, value);
        }

        public long ExtId
        {
            get => _buffer.Int64GetLittleEndian(_offset + 20);
            set => _buffer.Int64PutLittleEndian(_offset + 20, value);
        }

        public long OrderId
        {
            get => _buffer.Int64GetLittleEndian(_offset + 28);
            set => _buffer.Int64PutLittleEndian(_offset + 28, value);
        }

        public Side Side
        {
            get => (Side)_buffer.Uint8Get(_offset + 36);
            set => _buffer.Uint8Put(_offset + 36, (byte)value);
        }

        public OrdType OrdType
        {
            get => (OrdType)_buffer.Uint8Get(_offset + 37);
            set => _buffer.Uint8Put(_offset + 37, (byte)value);
        }

        /// <summary>
        /// Price, StopPx, OrderQty and LeavesQty are four doubles laid end to end from 38 to 69.
        /// </summary>
        public double Price
        {
            get => _buffer.DoubleGetLittleEndian(_offset + 38);
            set => _buffer.DoublePutLittleEndian(_offset + 38, value);
        }

        public double StopPx
        {
            get => _buffer.DoubleGetLittleEndian(_offset + 46);
            set => _buffer.DoublePutLittleEndian(_offset + 46, value);
        }

        public double OrderQty
        {
            get => _buffer.DoubleGetLittleEndian(_offset + 54);
            set => _buffer.DoublePutLittleEndian(_offset + 54, value);
        }

        public double LeavesQty
        {
            get => _buffer.DoubleGetLittleEndian(_offset + 62);
            set => _buffer.DoublePutLittleEndian(_offset + 62, value);
        }

        public TimeInForce TimeInForce
        {
            get => (TimeInForce)_buffer.Uint8Get(_offset + 70);
            set => _buffer.Uint8Put(_offset + 70, (byte)value);
        }

        public OrdState State
        {
            get => (OrdState)_buffer.Uint8Get(_offset + 71);
            set => _buffer.Uint8Put(_offset + 71, (byte)value);
        }

        public byte Ecn
        {
            get => _buffer.Uint8Get(_offset + 72);
            set => _buffer.Uint8Put(_offset + 72, value);
        }

        /// <summary>
        /// Reads the one-byte length at Limit and copies the smaller of length and the stored size.
        /// Limit always moves past the whole stored text, so GetComment then starts at the comment.
        /// Call this first, and once, after WrapForDecode.
        /// </summary>
        public int GetOCOGroup(byte[] dst, int dstOffset, int length)
        {
            var limit = Limit;
            _buffer.CheckLimit(limit + 1);
            int dataLength = _buffer.Uint8Get(limit);
            var bytesCopied = System.Math.Min(length, dataLength);
            Limit = limit + 1 + dataLength;
            _buffer.GetBytes(limit + 1, dst, dstOffset, bytesCopied);
            return bytesCopied;
        }

        public int SetOCOGroup(byte[] src, int srcOffset, int length)
        {
            // A length over 255 throws before Limit or the buffer changes. This keeps the length
            // in its single byte.
            if (length > byte.MaxValue) throw new System.ArgumentOutOfRangeException("length");
            var limit = Limit;
            // Limit is moved first, so the end of the text goes through CheckLimit before any byte
            // is written.
            Limit = limit + 1 + length;
            _buffer.Uint8Put(limit, (byte)length);
            _buffer.SetBytes(limit + 1, src, srcOffset, length);
            return length;
        }

        /// <summary>
        /// Works like GetOCOGroup, starting where it left Limit. It must come second.
        /// </summary>
        public int GetComment(byte[] dst, int dstOffset, int length)
        {
            var limit = Limit;
            _buffer.CheckLimit(limit + 1);
            int dataLength = _buffer.Uint8Get(limit);
            var bytesCopied = System.Math.Min(length, dataLength);
            Limit = limit + 1 + dataLength;
            _buffer.GetBytes(limit + 1, dst, dstOffset, bytesCopied);
            return bytesCopied;
        }

        /// <summary>
        /// Works like SetOCOGroup and must follow it. Written first, the comment would take the
        /// place where the OCO group is read.
        /// </summary>
        public int SetComment(byte[] src, int srcOffset, int length)
        {
            if (length > byte.MaxValue) throw new System.ArgumentOutOfRangeException("length");
            var limit = Limit;
            Limit = limit + 1 + length;
            _buffer.Uint8Put(limit, (byte)length);
            _buffer.SetBytes(limit + 1, src, srcOffset, length);
            return length;
        }
    }
}
