// This part's codec of the simulation server's message AccountReport (template 28), laid out from what its callers
// read and write (SbeConnector, SbeHelper, SbeSession) and the buffer sizes they give it.
namespace BRARIVIA.Sbe.Messages
{
    using BRARIVIA.Sbe.Base;

    /// <summary>
    /// The money values of one account, one entry a value.
    /// </summary>
    public sealed class AccountReport
    {
        /// <summary>
        /// The root block is only AccountId, a 4-byte little-endian int at offset 0, so the entries
        /// group header starts at offset + 4.
        /// </summary>
        public const ushort BLOCK_LENGTH = 4;
        public const ushort TEMPLATE_ID = 28;

        private DirectBuffer _buffer;
        private int _offset;
        /// <summary>
        /// The position just past the last byte in use. Next moves it forward, so Size grows with
        /// each entry taken.
        /// </summary>
        private int _limit;
        private int _actingVersion;

        /// <summary>
        /// To encode, call this, set AccountId, call EntriesCount(n), then call Next before setting
        /// each entry's Type and Value.
        /// </summary>
        public void WrapForEncode(DirectBuffer buffer, int offset)
        {
            _buffer = buffer;
            _offset = offset;
            _actingVersion = SbeHelper.VERSION;
            Limit = offset + BLOCK_LENGTH;
        }

        /// <summary>
        /// The block length comes from the received header, so a longer root block from the sender
        /// is stepped over by the group, not read as group data.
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

        public int AccountId
        {
            get => _buffer.Int32GetLittleEndian(_offset + 0);
            set => _buffer.Int32PutLittleEndian(_offset + 0, value);
        }

        private readonly EntriesGroup _entries = new EntriesGroup();

        /// <summary>
        /// Every read rewraps the group at the current Limit, which has already moved past the
        /// header. Read Entries once per decode and keep the returned group.
        /// </summary>
        public EntriesGroup Entries
        {
            get
            {
                _entries.WrapForDecode(this, _buffer, _actingVersion);
                return _entries;
            }
        }

        public EntriesGroup EntriesCount(int count)
        {
            _entries.WrapForEncode(this, _buffer, count);
            return _entries;
        }

        /// <summary>
        /// A repeated group: a 3-byte header (entry block length, entry count as one byte), then its entries.
        /// </summary>
        public sealed class EntriesGroup
        {
            /// <summary>
            /// Each entry is a 1-byte Type at 0 and an 8-byte double Value at 1.
            /// </summary>
            public const int SbeBlockLength = 9;
            public const int SbeHeaderSize = 3;

            private readonly GroupSizeEncoding _dimensions = new GroupSizeEncoding();
            private AccountReport _parentMessage;
            private DirectBuffer _buffer;
            private int _blockLength;
            private int _count;
            private int _index;
            private int _offset;

            public void WrapForDecode(AccountReport parentMessage, DirectBuffer buffer, int actingVersion)
            {
                _parentMessage = parentMessage;
                _buffer = buffer;
                // Decoding takes the block length from the header, so entries are stepped by the
                // sender's length, not by SbeBlockLength.
                _dimensions.Wrap(buffer, parentMessage.Limit, actingVersion);
                _blockLength = _dimensions.BlockLength;
                _count = _dimensions.NumInGroup;
                _index = -1;
                _parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
            }

            public void WrapForEncode(AccountReport parentMessage, DirectBuffer buffer, int count)
            {
                _parentMessage = parentMessage;
                _buffer = buffer;
                _dimensions.Wrap(buffer, parentMessage.Limit, 0);
                _dimensions.BlockLength = SbeBlockLength;
                // The header holds the count in one byte, so 300 is written as 44 while _count
                // keeps 300.
                _dimensions.NumInGroup = (byte)count;
                _index = -1;
                _count = count;
                _blockLength = SbeBlockLength;
                parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
            }

            public bool HasNext => _index + 1 < _count;

            /// <summary>
            /// Takes the entry at the current Limit and moves Limit by one block. Encoding at
            /// offset 0 with two entries gives root 0..4, header 4..7, entries 7..16 and 16..25,
            /// and Size 25.
            /// </summary>
            public EntriesGroup Next()
            {
                if (_index + 1 >= _count)
                    throw new System.InvalidOperationException();
                _offset = _parentMessage.Limit;
                _parentMessage.Limit = _offset + _blockLength;
                ++_index;
                return this;
            }

            public AccountValueType Type
            {
                get => (AccountValueType)_buffer.Uint8Get(_offset + 0);
                set => _buffer.Uint8Put(_offset + 0, (byte)value);
            }

            public double Value
            {
                get => _buffer.DoubleGetLittleEndian(_offset + 1);
                set => _buffer.DoublePutLittleEndian(_offset + 1, value);
            }
        }
    }
}
