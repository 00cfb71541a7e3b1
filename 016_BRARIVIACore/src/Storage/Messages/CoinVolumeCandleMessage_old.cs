/*
 * Reads and writes a fixed 48-byte root block of six 8-byte little-endian fields in a
 * DirectBuffer, followed by a repeating group of 40-byte entries. The message and its nested group
 * are flyweights: they keep only a buffer, a start offset and a moving Limit, and every property
 * reads or writes the buffer directly. WrapForEncode or WrapForDecode must run first; the
 * constructor taking headerSize does this for encoding. After that, the group is reached through
 * PriceInfosCount when writing or PriceInfos when reading. Both place a 6-byte group header at the
 * current Limit, and each Next call advances the same shared Limit by one entry, so the root
 * block, the group header and then the entries must be handled in that order.
 */
using BRARIVIA.Core.Sbe;

namespace BRARIVIA.Core.Storage.Messages
{
    public sealed class CoinVolumeCandleMessage_old : ISbeMessage
    {
        /// <summary>
        /// The root block holds six 8-byte fields at offsets 0, 8, 16, 24, 32 and 40, which makes
        /// 48 bytes.
        /// </summary>
        public const ushort Block_Length = 48;
        public const ushort Template_Id = 127;
        public const ushort Schema_Id = 1;
        public const ushort Schema_Version = 1;
        public const string Semantic_Type = "";
        /// <summary>
        /// Always set to this instance; it is handed to the nested group so the group advances this
        /// message's Limit rather than its own.
        /// </summary>
        private readonly CoinVolumeCandleMessage_old _parentMessage;
        private DirectBuffer _buffer;
        private int _offset;
        /// <summary>
        /// This is the byte position just past what has been read or written so far. It starts at
        /// offset plus the acting block length and grows as the group header and entries are
        /// consumed.
        /// </summary>
        private int _limit;
        /// <summary>
        /// On decode this comes from the caller and can differ from Block_Length; it decides where
        /// the group header starts, while the root field offsets stay fixed.
        /// </summary>
        private int _actingBlockLength;
        private int _actingVersion;

        /// <summary>
        /// For signed fields the type's minimum is reserved as the null marker, so the smallest
        /// valid value is one higher; for the unsigned fields further down, the maximum is reserved
        /// instead. Nothing in this class compares values against these constants.
        /// </summary>
        public const long OpenTimeNullValue = -9223372036854775808L;
        public const long OpenTimeMinValue = -9223372036854775807L;
        public const long OpenTimeMaxValue = 9223372036854775807L;
        public const long CloseTimeNullValue = -9223372036854775808L;
        public const long CloseTimeMinValue = -9223372036854775807L;
        public const long CloseTimeMaxValue = 9223372036854775807L;
        public const ulong OpenPriceNullValue = 18446744073709551615UL;
        public const ulong OpenPriceMinValue = 0UL;
        public const ulong OpenPriceMaxValue = 18446744073709551614UL;
        public const ulong ClosePriceNullValue = 18446744073709551615UL;
        public const ulong ClosePriceMinValue = 0UL;
        public const ulong ClosePriceMaxValue = 18446744073709551614UL;
        public const long MinDeltaNullValue = -9223372036854775808L;
        public const long MinDeltaMinValue = -9223372036854775807L;
        public const long MinDeltaMaxValue = 9223372036854775807L;
        public const long MaxDeltaNullValue = -9223372036854775808L;
        public const long MaxDeltaMinValue = -9223372036854775807L;
        public const long MaxDeltaMaxValue = 9223372036854775807L;

        public CoinVolumeCandleMessage_old()
        {
            _parentMessage = this;
        }

        /// <summary>
        /// Allocates headerSize + 48 bytes and places the root block after the header space. For
        /// example, headerSize 8 gives a 56-byte buffer with fields at bytes 8 to 55 and Limit set
        /// to 56.
        /// </summary>
        public CoinVolumeCandleMessage_old(int headerSize) : this()
        {
            WrapForEncode(new DirectBuffer(headerSize + Block_Length), headerSize);
        }

        /// <summary>
        /// The encoded length of the message root block in bytes.
        /// </summary>
        public ushort BlockLength
        {
            get { return Block_Length; }
        }

        /// <summary>
        /// The SBE template ID for this message.
        /// </summary>
        public ushort TemplateId
        {
            get { return Template_Id; }
        }

        /// <summary>
        /// The SBE schema ID for this message.
        /// </summary>
        public ushort SchemaId
        {
            get { return Schema_Id; }
        }

        /// <summary>
        /// The SBE schema version for this message.
        /// </summary>
        public ushort SchemaVersion
        {
            get { return Schema_Version; }
        }

        /// <summary>
        /// The SBE semantic type for this message.
        /// </summary>
        public string SemanticType
        {
            get { return Semantic_Type; }
        }

        /// <summary>
        /// The underlying <see cref="BRARIVIA.Core.Sbe.DirectBuffer"/> for direct access to the data.
        /// </summary>
        public DirectBuffer DirectBuffer
        {
            get { return _buffer; }
        }

        /// <summary>
        /// The offset in the buffer at which the message root block begins.
        /// </summary>
        public int Offset
        {
            get { return _offset; }
        }

        /// <summary>
        /// Wrap a buffer for encoding, positioning at the start of the message.
        /// </summary>
        /// <param name="buffer">to be wrapped</param>
        /// <param name="offset">absolute offset in the buffer</param>
        public void WrapForEncode(DirectBuffer buffer, int offset)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = Block_Length;
            _actingVersion = Schema_Version;
            // Assigning through the Limit property rather than the field runs CheckLimit against
            // the new buffer.
            Limit = offset + _actingBlockLength;
        }

        /// <summary>
        /// Wrap a buffer for decoding, positioning at the start of the message.
        /// </summary>
        /// <param name="buffer">to be wrapped</param>
        /// <param name="offset">absolute offset in the buffer</param>
        /// <param name="actingBlockLength">the length to be used in acting block</param>
        /// <param name="actingVersion">the schema version to be used</param>
        public void WrapForDecode(DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            _buffer = buffer;
            _offset = offset;
            // Uses the caller-supplied block length instead of 48, so the group header is looked
            // for where the sender's root block actually ends.
            _actingBlockLength = actingBlockLength;
            _actingVersion = actingVersion;
            Limit = offset + _actingBlockLength;
        }

        /// <summary>
        /// The total number of bytes the encoded message occupies up to any optional data or repeating groups.
        /// </summary>
        public int Size
        {
            // After encoding two entries this is 48 + 6 + 2 × 40 = 134 bytes.
            get { return Limit - _offset; }
        }

        /// <summary>
        /// Get the limit of the message in bytes.
        /// </summary>
        public int Limit { get { return _limit; }
            set
            {
                // Runs on every change of Limit, including each group header wrap and each Next
                // call.
                _buffer.CheckLimit(value);
                _limit = value;
            }
        }

        public long OpenTime {
            get
            {
                // Field offsets are fixed and do not depend on the acting block length or acting
                // version.
                return _buffer.Int64GetLittleEndian(_offset + 0);
            }
            set
            {
                _buffer.Int64PutLittleEndian(_offset + 0, value);
            }
        }
        public long CloseTime {
            get
            {
                return _buffer.Int64GetLittleEndian(_offset + 8);
            }
            set
            {
                _buffer.Int64PutLittleEndian(_offset + 8, value);
            }
        }
        public ulong OpenPrice {
            get
            {
                return _buffer.Uint64GetLittleEndian(_offset + 16);
            }
            set
            {
                _buffer.Uint64PutLittleEndian(_offset + 16, value);
            }
        }
        public ulong ClosePrice {
            get
            {
                return _buffer.Uint64GetLittleEndian(_offset + 24);
            }
            set
            {
                _buffer.Uint64PutLittleEndian(_offset + 24, value);
            }
        }
        public long MinDelta {
            get
            {
                return _buffer.Int64GetLittleEndian(_offset + 32);
            }
            set
            {
                _buffer.Int64PutLittleEndian(_offset + 32, value);
            }
        }
        public long MaxDelta {
            get
            {
                return _buffer.Int64GetLittleEndian(_offset + 40);
            }
            set
            {
                _buffer.Int64PutLittleEndian(_offset + 40, value);
            }
        }

        public const long PriceInfosId = 7;

        /// <summary>
        /// A single instance is reused; every call to PriceInfos or PriceInfosCount rewraps it at
        /// the current Limit.
        /// </summary>
        private readonly PriceInfosGroup _priceInfos = new PriceInfosGroup();

        public PriceInfosGroup PriceInfos
        {
            get
            {
                // Each access reads a header at the current Limit and moves Limit forward by 6
                // bytes, so PriceInfos should be read only once per decoded message, and only
                // after the root block.
                _priceInfos.WrapForDecode(_parentMessage, _buffer, _actingVersion);
                return _priceInfos;
            }
        }

        public PriceInfosGroup PriceInfosCount(int count)
        {
            // Writes the group header at the current Limit and moves Limit past it; entries are
            // then written one by one through Next.
            _priceInfos.WrapForEncode(_parentMessage, _buffer, count);
            return _priceInfos;
        }

        /// <summary>
        /// Repeating group of aggregate prices information
        /// </summary>
        public sealed class PriceInfosGroup
        {
            private CoinVolumeCandleMessage_old _parentMessage;
            private DirectBuffer _buffer;
            private int _blockLength;
            private int _actingVersion;
            private int _count;
            private int _index;
            private int _offset;
            /// <summary>
            /// Each entry holds four 8-byte fields and two 4-byte fields, which makes 40 bytes; the
            /// group header before the entries is SbeHeaderSize bytes.
            /// </summary>
            public const int SbeBlockLength = 40;
            public const int SbeHeaderSize = 6;

            public const ulong PriceNullValue = 18446744073709551615UL;
            public const ulong PriceMinValue = 0UL;
            public const ulong PriceMaxValue = 18446744073709551614UL;
            public const ulong BidVolumeNullValue = 18446744073709551615UL;
            public const ulong BidVolumeMinValue = 0UL;
            public const ulong BidVolumeMaxValue = 18446744073709551614UL;
            public const ulong AskVolumeNullValue = 18446744073709551615UL;
            public const ulong AskVolumeMinValue = 0UL;
            public const ulong AskVolumeMaxValue = 18446744073709551614UL;
            public const ulong BetweenVolumeNullValue = 18446744073709551615UL;
            public const ulong BetweenVolumeMinValue = 0UL;
            public const ulong BetweenVolumeMaxValue = 18446744073709551614UL;
            public const int TicksNullValue = -2147483648;
            public const int TicksMinValue = -2147483647;
            public const int TicksMaxValue = 2147483647;
            public const int TimeNullValue = -2147483648;
            public const int TimeMinValue = -2147483647;
            public const int TimeMaxValue = 2147483647;
            private readonly PriceInfoGroupSizeEncoding _dimensions = new PriceInfoGroupSizeEncoding();
            public PriceInfosGroup()
            {
            }
            public void WrapForDecode(CoinVolumeCandleMessage_old parentMessage, DirectBuffer buffer, int actingVersion)
            {
                _parentMessage = parentMessage;
                _buffer = buffer;
                // The header is read at the parent's current Limit, which must point just past the
                // root block at this point.
                _dimensions.Wrap(buffer, parentMessage.Limit, actingVersion);
                // Next steps through entries by this header value rather than by SbeBlockLength.
                _blockLength = _dimensions.BlockLength;
                _count = (int)_dimensions.NumInGroup;
                _actingVersion = actingVersion;
                // An index of -1 means no entry is current yet; Next must be called before any
                // entry field is read.
                _index = -1;
                // Reserves the header bytes, so the first entry starts right after them.
                _parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
            }

            public void WrapForEncode(CoinVolumeCandleMessage_old parentMessage, DirectBuffer buffer, int count)
            {
                // A negative count throws before the buffer or any state is touched.
                if (count < 0 || count > 4294967294L)
                {
                    throw new System.ArgumentOutOfRangeException("count", count, $"count {count} is out of bounds");
                }
                _parentMessage = parentMessage;
                _buffer = buffer;
                _dimensions.Wrap(buffer, parentMessage.Limit, _actingVersion);
                // The header records the entry size and count, so a decoder can later step through
                // the entries.
                _dimensions.BlockLength = SbeBlockLength;
                _dimensions.NumInGroup = (uint)count;
                _index = -1;
                _count = count;
                _blockLength = SbeBlockLength;
                parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
            }

            public int ActingBlockLength
            {
                get { return _blockLength; }
            }

            public int Count
            {
                get { return _count; }
            }

            public bool HasNext
            {
                // With a count of 2, this is true at index -1 and at index 0, and false once two
                // Next calls have set the index to 1.
                get { return _index + 1 < _count; }
            }

            public PriceInfosGroup Next()
            {
                if (_index + 1 >= _count)
                {
                    throw new System.InvalidOperationException();
                }
                // The current entry starts at the shared Limit, which then moves by one block.
                // When decoding with a root block at offset 0 and a block length of 48, the header
                // occupies bytes 48 to 53, the first entry bytes 54 to 93 and the second entry
                // bytes 94 to 133.
                _offset = _parentMessage.Limit;
                _parentMessage.Limit = _offset + _blockLength;
                ++_index;
                return this;
            }

            /// <summary>
            /// Each iteration yields the same group object, now positioned on the next entry, so
            /// its fields must be read before the loop moves on.
            /// </summary>
            public System.Collections.IEnumerator GetEnumerator()
            {
                while (HasNext)
                {
                    yield return Next();
                }
            }

            public ulong Price {
                get
                {
                    // Entry field offsets are relative to the current entry's _offset, which Next
                    // sets.
                    return _buffer.Uint64GetLittleEndian(_offset + 0);
                }
                set
                {
                    _buffer.Uint64PutLittleEndian(_offset + 0, value);
                }
            }
            public ulong BidVolume {
                get
                {
                    return _buffer.Uint64GetLittleEndian(_offset + 8);
                }
                set
                {
                    _buffer.Uint64PutLittleEndian(_offset + 8, value);
                }
            }
            public ulong AskVolume {
                get
                {
                    return _buffer.Uint64GetLittleEndian(_offset + 16);
                }
                set
                {
                    _buffer.Uint64PutLittleEndian(_offset + 16, value);
                }
            }
            public ulong BetweenVolume {
                get
                {
                    return _buffer.Uint64GetLittleEndian(_offset + 24);
                }
                set
                {
                    _buffer.Uint64PutLittleEndian(_offset + 24, value);
                }
            }
            public int Ticks {
                get
                {
                    // Ticks and Time are 4-byte signed fields at offsets 32 and 36, which fill the
                    // last 8 bytes of the 40-byte entry.
                    return _buffer.Int32GetLittleEndian(_offset + 32);
                }
                set
                {
                    _buffer.Int32PutLittleEndian(_offset + 32, value);
                }
            }
            public int Time {
                get
                {
                    return _buffer.Int32GetLittleEndian(_offset + 36);
                }
                set
                {
                    _buffer.Int32PutLittleEndian(_offset + 36, value);
                }
            }
        }
    }
}
