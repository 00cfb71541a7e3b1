// This part's codec of the simulation server's message SecurityList (template 22), laid out from what its callers
// read and write (SbeConnector, SbeHelper, SbeSession) and the buffer sizes they give it.
namespace BRARIVIA.Sbe.Messages
{
    using BRARIVIA.Sbe.Base;

    /// <summary>
    /// The securities found for a search request.
    /// </summary>
    public sealed class SecurityList
    {
        /// <summary>
        /// The root block holds only RequestId (8 bytes). The group header begins right after it,
        /// at Limit.
        /// </summary>
        public const ushort BLOCK_LENGTH = 8;
        public const ushort TEMPLATE_ID = 22;

        private DirectBuffer _buffer;
        private int _offset;
        /// <summary>
        /// The end of what has been read or written so far. The group moves it forward past its
        /// header and each entry.
        /// </summary>
        private int _limit;
        private int _actingVersion;

        public void WrapForEncode(DirectBuffer buffer, int offset)
        {
            _buffer = buffer;
            _offset = offset;
            _actingVersion = SbeHelper.VERSION;
            // Limit is placed at the end of the root block, so NoRelatedSymCount must be called
            // next to write the group header there.
            Limit = offset + BLOCK_LENGTH;
        }

        public void WrapForDecode(DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            _buffer = buffer;
            _offset = offset;
            _actingVersion = actingVersion;
            // The sender's block length is used instead of BLOCK_LENGTH so the group is found
            // where the sender put it. For example, offset 10 with an acting length of 8 gives
            // Limit 18.
            Limit = offset + actingBlockLength;
        }

        /// <summary>
        /// Once every entry has been walked, this covers the root, the header and the entries: 8 +
        /// 3 + 2 × 129 = 269 for two entries.
        /// </summary>
        public int Size => _limit - _offset;

        public int Limit
        {
            get => _limit;
            set
            {
                // The new end is checked against the buffer before it is stored, so later field
                // accesses stay within what was checked.
                _buffer.CheckLimit(value);
                _limit = value;
            }
        }

        public ulong RequestId
        {
            get => _buffer.Uint64GetLittleEndian(_offset + 0);
            set => _buffer.Uint64PutLittleEndian(_offset + 0, value);
        }

        /// <summary>
        /// A single group object is reused. Each wrap points it at the header found at the current
        /// Limit.
        /// </summary>
        private readonly NoRelatedSymGroup _noRelatedSym = new NoRelatedSymGroup();

        public NoRelatedSymGroup NoRelatedSym
        {
            get
            {
                // Each read of this property decodes a header at the current Limit and moves Limit
                // 3 bytes further. It should therefore be read once per decode, right after the
                // root block.
                _noRelatedSym.WrapForDecode(this, _buffer, _actingVersion);
                return _noRelatedSym;
            }
        }

        public NoRelatedSymGroup NoRelatedSymCount(int count)
        {
            // The header's count field is one byte, so the count it carries is 0 to 255.
            _noRelatedSym.WrapForEncode(this, _buffer, count);
            return _noRelatedSym;
        }

        /// <summary>
        /// A repeated group: a 3-byte header (entry block length, entry count as one byte), then its entries.
        /// </summary>
        public sealed class NoRelatedSymGroup
        {
            /// <summary>
            /// The entry size is the sum of its fields: 8 + 16 + 16 + 64 + 1 + 8 + 8 + 8 = 129,
            /// which matches Expiration ending at byte 129.
            /// </summary>
            public const int SbeBlockLength = 129;
            public const int SbeHeaderSize = 3;

            private readonly GroupSizeEncoding _dimensions = new GroupSizeEncoding();
            private SecurityList _parentMessage;
            private DirectBuffer _buffer;
            private int _blockLength;
            private int _count;
            /// <summary>
            /// -1 means the cursor is before the first entry; Next moves it to 0.
            /// </summary>
            private int _index;
            private int _offset;

            public void WrapForDecode(SecurityList parentMessage, DirectBuffer buffer, int actingVersion)
            {
                _parentMessage = parentMessage;
                _buffer = buffer;
                _dimensions.Wrap(buffer, parentMessage.Limit, actingVersion);
                // The entry size comes from the header, not from SbeBlockLength, so Next steps by
                // the sender's entry size.
                _blockLength = _dimensions.BlockLength;
                _count = _dimensions.NumInGroup;
                _index = -1;
                // Limit is moved past the header so the first Next starts at the first entry.
                _parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
            }

            public void WrapForEncode(SecurityList parentMessage, DirectBuffer buffer, int count)
            {
                _parentMessage = parentMessage;
                _buffer = buffer;
                _dimensions.Wrap(buffer, parentMessage.Limit, 0);
                _dimensions.BlockLength = SbeBlockLength;
                _dimensions.NumInGroup = (byte)count;
                _index = -1;
                _count = count;
                _blockLength = SbeBlockLength;
                parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
            }

            /// <summary>
            /// True while another entry remains; for a count of 0 it is false from the start.
            /// </summary>
            public bool HasNext => _index + 1 < _count;

            public NoRelatedSymGroup Next()
            {
                // Calling Next past the last entry throws instead of reading beyond the group.
                if (_index + 1 >= _count)
                    throw new System.InvalidOperationException();
                // Each entry starts at the parent's current Limit, so entries must be walked in
                // order. With the header at 8, the first entry spans 11 to 140 and the second 140
                // to 269.
                _offset = _parentMessage.Limit;
                _parentMessage.Limit = _offset + _blockLength;
                ++_index;
                return this;
            }

            public long SecurityId
            {
                get => _buffer.Int64GetLittleEndian(_offset + 0);
                set => _buffer.Int64PutLittleEndian(_offset + 0, value);
            }

            public const int CodeLength = 16;

            public int GetCode(byte[] dst, int dstOffset = 0)
            {
                // The text is padded with zero bytes to its field's size; the count is of the text's own bytes.
                var count = _buffer.GetBytes(_offset + 8, dst, dstOffset, CodeLength);
                // The search is limited to the copied bytes. The result is measured from
                // dstOffset, and a field with no zero byte gives the full count.
                var end = System.Array.IndexOf(dst, (byte)0, dstOffset, count);
                return end < 0 ? count : end - dstOffset;
            }

            public void SetCode(byte[] src, int srcOffset = 0)
            {
                // At most 16 bytes are copied, fewer when the source has less left after
                // srcOffset; a 20-byte source gives 16.
                _buffer.SetBytes(_offset + 8, src, srcOffset, System.Math.Min(CodeLength, src.Length - srcOffset));
            }

            public const int ExchangeLength = 16;

            public int GetExchange(byte[] dst, int dstOffset = 0)
            {
                // The text is padded with zero bytes to its field's size; the count is of the text's own bytes.
                var count = _buffer.GetBytes(_offset + 24, dst, dstOffset, ExchangeLength);
                var end = System.Array.IndexOf(dst, (byte)0, dstOffset, count);
                return end < 0 ? count : end - dstOffset;
            }

            public void SetExchange(byte[] src, int srcOffset = 0)
            {
                _buffer.SetBytes(_offset + 24, src, srcOffset, System.Math.Min(ExchangeLength, src.Length - srcOffset));
            }

            public const int NameLength = 64;

            public int GetName(byte[] dst, int dstOffset = 0)
            {
                // The text is padded with zero bytes to its field's size; the count is of the text's own bytes.
                var count = _buffer.GetBytes(_offset + 40, dst, dstOffset, NameLength);
                var end = System.Array.IndexOf(dst, (byte)0, dstOffset, count);
                return end < 0 ? count : end - dstOffset;
            }

            public void SetName(byte[] src, int srcOffset = 0)
            {
                _buffer.SetBytes(_offset + 40, src, srcOffset, System.Math.Min(NameLength, src.Length - srcOffset));
            }

            /// <summary>
            /// One byte at 104 is read as the enum's value.
            /// </summary>
            public SecType Type
            {
                get => (SecType)_buffer.Uint8Get(_offset + 104);
                set => _buffer.Uint8Put(_offset + 104, (byte)value);
            }

            public double TickCost
            {
                // Stored at 105, right after the one-byte type, with no alignment padding.
                get => _buffer.DoubleGetLittleEndian(_offset + 105);
                set => _buffer.DoublePutLittleEndian(_offset + 105, value);
            }

            public double TickSize
            {
                get => _buffer.DoubleGetLittleEndian(_offset + 113);
                set => _buffer.DoublePutLittleEndian(_offset + 113, value);
            }

            public ulong Expiration
            {
                get => _buffer.Uint64GetLittleEndian(_offset + 121);
                set => _buffer.Uint64PutLittleEndian(_offset + 121, value);
            }
        }
    }
}
