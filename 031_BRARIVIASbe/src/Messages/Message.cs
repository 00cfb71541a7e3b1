// This part's codec of the simulation server's message Message (template 11), laid out from what its callers
// read and write (SbeConnector, SbeHelper, SbeSession) and the buffer sizes they give it.
namespace BRARIVIA.Sbe.Messages
{
    using BRARIVIA.Sbe.Base;

    /// <summary>
    /// A news item: id, kind, time in ticks, then its source, title and text as length-prefixed texts.
    /// </summary>
    public sealed class Message
    {
        /// <summary>
        /// The 17-byte block holds Id at 0–7, Type at 8 and Time at 9–16. Three length-prefixed
        /// texts follow it, always in the order Source, Title, Text.
        /// </summary>
        public const ushort BLOCK_LENGTH = 17;
        public const ushort TEMPLATE_ID = 11;

        private DirectBuffer _buffer;
        private int _offset;
        private int _limit;
        private int _actingVersion;

        public void WrapForEncode(DirectBuffer buffer, int offset)
        {
            _buffer = buffer;
            _offset = offset;
            _actingVersion = SbeHelper.VERSION;
            Limit = offset + BLOCK_LENGTH;
        }

        public void WrapForDecode(DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            _buffer = buffer;
            _offset = offset;
            _actingVersion = actingVersion;
            Limit = offset + actingBlockLength;
        }

        /// <summary>
        /// Size grows as each text is read or written. For example, a 5-byte source added after the
        /// block gives 17 + 1 + 5 = 23.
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

        public ulong Id
        {
            get => _buffer.Uint64GetLittleEndian(_offset + 0);
            set => _buffer.Uint64PutLittleEndian(_offset + 0, value);
        }

        public byte Type
        {
            get => _buffer.Uint8Get(_offset + 8);
            set => _buffer.Uint8Put(_offset + 8, value);
        }

        public ulong Time
        {
            get => _buffer.Uint64GetLittleEndian(_offset + 9);
            set => _buffer.Uint64PutLittleEndian(_offset + 9, value);
        }

        /// <summary>
        /// Reads the one-byte length at Limit and copies at most length bytes into dst. It always
        /// moves Limit past the whole stored text, so the next getter starts at the next text. For
        /// example, with 10 stored bytes and length 4, it copies 4 bytes and Limit grows by 11.
        /// Call the getters once each, in the order Source, Title, Text.
        /// </summary>
        public int GetSource(byte[] dst, int dstOffset, int length)
        {
            var limit = Limit;
            // The length byte is checked before it is read. The bytes after it are covered when
            // Limit is set to the end of the text.
            _buffer.CheckLimit(limit + 1);
            int dataLength = _buffer.Uint8Get(limit);
            var bytesCopied = System.Math.Min(length, dataLength);
            Limit = limit + 1 + dataLength;
            _buffer.GetBytes(limit + 1, dst, dstOffset, bytesCopied);
            return bytesCopied;
        }

        /// <summary>
        /// Moves Limit past the length byte and the text before writing either of them, so the end
        /// position goes through CheckLimit first. Call the setters in the order Source, Title,
        /// Text, each once, because each one writes where the previous one stopped.
        /// </summary>
        public int SetSource(byte[] src, int srcOffset, int length)
        {
            // A single byte holds the length, so 255 is the largest text. A longer one throws
            // before the buffer or Limit changes.
            if (length > byte.MaxValue)
                throw new System.ArgumentOutOfRangeException(nameof(length), "Source length exceeds " + byte.MaxValue);
            var limit = Limit;
            Limit = limit + 1 + length;
            _buffer.Uint8Put(limit, (byte)length);
            _buffer.SetBytes(limit + 1, src, srcOffset, length);
            return length;
        }

        /// <summary>
        /// Works like GetSource, starting at whatever Limit GetSource left behind.
        /// </summary>
        public int GetTitle(byte[] dst, int dstOffset, int length)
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
        /// Works like SetSource and must follow it, so the title lands after the source.
        /// </summary>
        public int SetTitle(byte[] src, int srcOffset, int length)
        {
            if (length > byte.MaxValue)
                throw new System.ArgumentOutOfRangeException(nameof(length), "Title length exceeds " + byte.MaxValue);
            var limit = Limit;
            Limit = limit + 1 + length;
            _buffer.Uint8Put(limit, (byte)length);
            _buffer.SetBytes(limit + 1, src, srcOffset, length);
            return length;
        }

        /// <summary>
        /// Works like GetSource. The text is the last part of the message, so the Limit it leaves
        /// marks the end of the message.
        /// </summary>
        public int GetText(byte[] dst, int dstOffset, int length)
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
        /// Works like SetSource. Call it last, after SetTitle.
        /// </summary>
        public int SetText(byte[] src, int srcOffset, int length)
        {
            if (length > byte.MaxValue)
                throw new System.ArgumentOutOfRangeException(nameof(length), "Text length exceeds " + byte.MaxValue);
            var limit = Limit;
            Limit = limit + 1 + length;
            _buffer.Uint8Put(limit, (byte)length);
            _buffer.SetBytes(limit + 1, src, srcOffset, length);
            return length;
        }
    }
}
