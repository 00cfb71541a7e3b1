/* Generated SBE (Simple Binary Encoding) message codec */
using System;
using System.Text;
using BRARIVIA.Core.Sbe;

namespace BRARIVIA.Core.Sbe.Messages
{
    public sealed class SubscriptionFilterMessage : ISbeMessage
    {
        public const ushort Block_Length = (ushort)11;
        public const ushort Template_Id = (ushort)25;
        public const ushort Schema_Id = (ushort)1;
        public const ushort Schema_Version = (ushort)5;
        public const string Semantic_Type = "";

        /// <summary>
        /// Always this instance; it is handed to the group so that the group's Next calls move this
        /// message's Limit.
        /// </summary>
        private readonly SubscriptionFilterMessage _parentMessage;
        private DirectBuffer _buffer;
        private int _offset;
        /// <summary>
        /// End of the bytes used so far. It starts just past the fixed block and grows as group
        /// headers and entries are read or written.
        /// </summary>
        private int _limit;
        /// <summary>
        /// When decoding, this is the block length taken from the received header, which can differ
        /// from Block_Length. Group data starts right after it.
        /// </summary>
        private int _actingBlockLength;
        private int _actingVersion;

        public int Offset { get => _offset; }

        public SubscriptionFilterMessage()
        {
            _parentMessage = this;
        }
        
        /// <summary>
        /// Wraps for encoding at headerSize, so the fixed fields begin right after the space left
        /// for the message header. For example, headerSize 8 gives offset 8 and Limit 19.
        /// </summary>
        public SubscriptionFilterMessage(int headerSize) : this()
        {
            // Allocates room for the header, the fixed block and the group header only, since the
            // whole buffer is sent; filter entries need a buffer sized by their count, because
            // Limit checks against the buffer's end.
            WrapForEncode(new DirectBuffer(headerSize + Block_Length + FiltersGroup.SbeHeaderSize), headerSize);
        }
        
        public ushort BlockLength
        {
            get { return Block_Length; }
        }

        public ushort TemplateId
        {
            get { return Template_Id; }
        }

        public ushort SchemaId
        {
            get { return Schema_Id; }
        }

        public ushort SchemaVersion
        {
            get { return Schema_Version; }
        }

        public string SemanticType
        {
            get { return Semantic_Type; }
        }

        public DirectBuffer DirectBuffer
        {
            get { return _buffer; }
        }

        /// <summary>
        /// Layout and version come from this codec's own constants. Limit is placed right after the
        /// 11-byte block, so a later FiltersCount call writes the group header there.
        /// </summary>
        public void WrapForEncode(DirectBuffer buffer, int offset)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = BlockLength;
            _actingVersion = SchemaVersion;
            Limit = offset + _actingBlockLength;
        }

        /// <summary>
        /// The caller passes the block length and version read from the message header. Because
        /// Limit is set from the acting block length, any extra fixed bytes from a longer sender
        /// block are stepped over before the group is read.
        /// </summary>
        public void WrapForDecode(DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = actingBlockLength;
            _actingVersion = actingVersion;
            Limit = offset + _actingBlockLength;
        }

        /// <summary>
        /// Bytes from the message start to the current limit. After all entries are written this is
        /// the body length; two filters give 11 + 4 + 2*40 = 95.
        /// </summary>
        public int Size
        {
            get
            {
                return _limit - _offset;
            }
        }

        public int Limit
        {
            get
            {
                return _limit;
            }

            // Every move is checked against the buffer's end before it is stored, so an overrun
            // fails here rather than at a later read or write.
            set
            {
                _buffer.CheckLimit(value);
                _limit = value;
            }
        }

        /// <summary>
        /// The most negative long is reserved to mean no value, so the valid range begins one above
        /// it.
        /// </summary>
        public const long RequestIdNullValue = -9223372036854775808L;
        public const long RequestIdMinValue = -9223372036854775807L;
        public const long RequestIdMaxValue = 9223372036854775807L;

        public long RequestId
        {
            get
            {
                // Offsets 0, 8, 9 and 10 give the fixed-block layout: an 8-byte id followed by
                // three one-byte fields, 11 bytes in all.
                return _buffer.Int64GetLittleEndian(_offset + 0);
            }
            set
            {
                _buffer.Int64PutLittleEndian(_offset + 0, value);
            }
        }


        public SbeBooleanTypes IsSubscribe
        {
            get
            {
                // The raw byte is cast with no range check, so an unknown value on the wire yields
                // an enum value without a named member.
                return (SbeBooleanTypes)_buffer.Uint8Get(_offset + 8);
            }
            set
            {
                _buffer.Uint8Put(_offset + 8, (byte)value);
            }
        }


        public SbeInstrumentTypes InstrumentType
        {
            get
            {
                // Unlike the two neighbouring one-byte fields, this one is read and written as
                // signed.
                return (SbeInstrumentTypes)_buffer.Int8Get(_offset + 9);
            }
            set
            {
                _buffer.Int8Put(_offset + 9, (sbyte)value);
            }
        }


        public SbeMarketDataSubscriptionTypes SubscriptionType
        {
            get
            {
                return (SbeMarketDataSubscriptionTypes)_buffer.Uint8Get(_offset + 10);
            }
            set
            {
                _buffer.Uint8Put(_offset + 10, (byte)value);
            }
        }


        /// <summary>
        /// View over the filter entries. It holds one entry offset at a time and moves the parent's
        /// Limit forward, so entries must be selected in order with Next before any of their fields
        /// are touched.
        /// </summary>
        public sealed class FiltersGroup
        {
            private readonly GroupSizeEncoding _dimensions = new GroupSizeEncoding();
            private SubscriptionFilterMessage _parentMessage;
            private DirectBuffer _buffer;
            private int _blockLength;
            private int _actingVersion;
            private int _count;
            private int _index;
            private int _offset;
            public const int SbeBlockLength = 40;
            public const int SbeHeaderSize = 4;
            
            /// <summary>
            /// Reads the block length and count from the 4-byte group header at the parent's
            /// current Limit, then moves Limit past it. An _index of -1 means no entry is selected
            /// yet.
            /// </summary>
            public void WrapForDecode(SubscriptionFilterMessage parentMessage, DirectBuffer buffer, int actingVersion)
            {
                _parentMessage = parentMessage;
                _buffer = buffer;
                _dimensions.Wrap(buffer, parentMessage.Limit, actingVersion);
                // Next steps by this received block length rather than by SbeBlockLength, so
                // entries from a sender with a longer block are still walked at the right stride.
                _blockLength = _dimensions.BlockLength;
                _count = _dimensions.NumInGroup;
                _actingVersion = actingVersion;
                _index = -1;
                _parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
            }

            public void WrapForEncode(SubscriptionFilterMessage parentMessage, DirectBuffer buffer, int count)
            {
                // The count is stored in the header as a ushort. Values outside 0..65534 are
                // rejected before anything is written or moved.
                if (count < 0 || count > 65534)
                {
                    throw new ArgumentOutOfRangeException("count", count, "count outside allowed range[0,65534]");
                }

                _parentMessage = parentMessage;
                _buffer = buffer;
                // The header goes at the parent's current Limit, so the message must be wrapped
                // for encoding first and the group started before any entry is written.
                _dimensions.Wrap(buffer, parentMessage.Limit, _actingVersion);
                _dimensions.BlockLength = (ushort)SbeBlockLength;
                _dimensions.NumInGroup = (ushort)count;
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
                get { return _index + 1 < _count; }
            }

            /// <summary>
            /// Selects the next entry. Its offset is the parent's current Limit, which then moves
            /// on by the block length. With Limit 23 and block 40, the first entry spans 23..62 and
            /// leaves Limit at 63; the second spans 63..102.
            /// </summary>
            public SubscriptionFilterMessage.FiltersGroup Next()
            {
                // Calling Next past the last entry, or on an empty group, throws instead of moving
                // Limit beyond the group.
                if (_index + 1 >= _count)
                {
                    throw new System.InvalidOperationException();
                }

                _offset = _parentMessage.Limit;
                _parentMessage.Limit = _offset + _blockLength;
                ++_index;

                return this;
            }

#pragma warning disable 1591
            /// <summary>
            /// Yields the same group instance each time, repositioned on the next entry. A yielded
            /// reference therefore reflects only the current step.
            /// </summary>
            public System.Collections.IEnumerator GetEnumerator()
            {
                while (HasNext)
                {
                    yield return Next();  
                }
            }

#pragma warning restore 1591

            public const long ContractIdNullValue = -9223372036854775808L;
            public const long ContractIdMinValue = -9223372036854775807L;
            public const long ContractIdMaxValue = 9223372036854775807L;

            /// <summary>
            /// Entry layout is an 8-byte contract id at 0, a 16-byte code at 8 and a 16-byte
            /// exchange at 24, filling the 40-byte block.
            /// </summary>
            public long ContractId
            {
                get
                {
                    return _buffer.Int64GetLittleEndian(_offset + 0);
                }
                set
                {
                    _buffer.Int64PutLittleEndian(_offset + 0, value);
                }
            }

            /// <summary>
            /// Code bytes are ASCII. A 0 marks an unused position, and other bytes are expected in
            /// the printable range 32..126.
            /// </summary>
            public const byte CodeNullValue = (byte)0;
            public const byte CodeMinValue = (byte)32;
            public const byte CodeMaxValue = (byte)126;

            public const int CodeLength = 16;
            public const string CodeCharacterEncoding = "US-ASCII";

            public byte GetCode(int index)
            {
                if (index < 0 || index >= 16)
                {
                    throw new IndexOutOfRangeException("index out of range: index=" + index);
                }

                return _buffer.CharGet(_offset + 8 + (index * 1));
            }

            public void SetCode(int index, byte value)
            {
                if (index < 0 || index >= 16)
                {
                    throw new IndexOutOfRangeException("index out of range: index=" + index);
                }

                _buffer.CharPut(_offset + 8 + (index * 1), value);
            }

            /// <summary>
            /// Always copies all 16 bytes, including any zero padding. The destination must hold 16
            /// bytes from dstOffset, and that count is returned.
            /// </summary>
            public int GetCode(byte[] dst, int dstOffset)
            {
                const int length = 16;
                if (dstOffset < 0 || dstOffset > (dst.Length - length))
                {
                    throw new IndexOutOfRangeException("dstOffset out of range for copy: offset=" + dstOffset);
                }

                _buffer.GetBytes(_offset + 8, dst, dstOffset, length);

                return length;
            }

            /// <summary>
            /// Copies src from srcOffset to its end. A shorter source leaves the rest of the field
            /// as it already was in the buffer; for example, 5 bytes from offset 0 write positions
            /// 0..4 only.
            /// </summary>
            public void SetCode(byte[] src, int srcOffset = 0)
            {
                if (srcOffset < 0 || srcOffset > src.Length)
                {
                    throw new IndexOutOfRangeException("srcOffset out of range for copying: index=" + srcOffset);
                }
                if (src.Length > 16)
                {
                    throw new ArgumentOutOfRangeException($"length too large for copying: length={src.Length}");
                }

                _buffer.SetBytes(_offset + 8, src, srcOffset, src.Length - srcOffset);
            }

            public const byte ExchangeNullValue = (byte)0;
            public const byte ExchangeMinValue = (byte)32;
            public const byte ExchangeMaxValue = (byte)126;

            public const int ExchangeLength = 16;
            public const string ExchangeCharacterEncoding = "US-ASCII";

            public byte GetExchange(int index)
            {
                if (index < 0 || index >= 16)
                {
                    throw new IndexOutOfRangeException("index out of range: index=" + index);
                }

                return _buffer.CharGet(_offset + 24 + (index * 1));
            }

            public void SetExchange(int index, byte value)
            {
                if (index < 0 || index >= 16)
                {
                    throw new IndexOutOfRangeException("index out of range: index=" + index);
                }

                _buffer.CharPut(_offset + 24 + (index * 1), value);
            }

            public int GetExchange(byte[] dst, int dstOffset)
            {
                const int length = 16;
                if (dstOffset < 0 || dstOffset > (dst.Length - length))
                {
                    throw new IndexOutOfRangeException("dstOffset out of range for copy: offset=" + dstOffset);
                }

                _buffer.GetBytes(_offset + 24, dst, dstOffset, length);

                return length;
            }

            /// <summary>
            /// Same rules as SetCode, applied to the 16-byte field at entry offset 24.
            /// </summary>
            public void SetExchange(byte[] src, int srcOffset = 0)
            {
                if (srcOffset < 0 || srcOffset > src.Length)
                {
                    throw new IndexOutOfRangeException("srcOffset out of range for copying: index=" + srcOffset);
                }
                if (src.Length > 16)
                {
                    throw new ArgumentOutOfRangeException($"length too large for copying: length={src.Length}");
                }

                _buffer.SetBytes(_offset + 24, src, srcOffset, src.Length - srcOffset);
            }
            
        }

        /// <summary>
        /// A single group view is reused for every access, so a reference to it follows whatever
        /// the latest wrap selected.
        /// </summary>
        private readonly FiltersGroup _Filters = new FiltersGroup();

        public const long FiltersId = 2L;

        /// <summary>
        /// Each read decodes the group header at the current Limit and moves Limit by 4. It must
        /// therefore be read once per decode, after the fixed block and before walking the entries.
        /// </summary>
        public FiltersGroup Filters
        { 
            get 
            {
                _Filters.WrapForDecode(_parentMessage, _buffer, _actingVersion);
                return _Filters;
            }
        }

        /// <summary>
        /// Writes the group header with the given count and returns the view. The caller then calls
        /// Next once per entry and sets that entry's fields.
        /// </summary>
        public FiltersGroup FiltersCount(int count)
        {
            _Filters.WrapForEncode(_parentMessage, _buffer, count);
            return _Filters;
        }
        
    }
}
