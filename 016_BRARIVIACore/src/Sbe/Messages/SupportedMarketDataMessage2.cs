/*
 * Encodes and decodes one binary message in place over a DirectBuffer. The message has a 7-byte
 * root block of four fields, followed by four repeating groups; each group is a 4-byte size header
 * and then entries holding one 32-byte ASCII field. Every read and write is an offset into the
 * shared buffer. The message's Limit is a single cursor that the groups both read and move:
 * wrapping a group reads or writes its header at Limit and steps past it, and each Next claims the
 * next entry at Limit. The message must be wrapped first, and the groups must then be wrapped and
 * fully stepped through one after another, in the same order when encoding and decoding. Each
 * group object is created once and reused, so every wrap and every Next returns the same instance
 * repositioned over the buffer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
#pragma warning disable 1591

namespace BRARIVIA.Core.Sbe.Messages
{
    /// <summary>
    /// The root block starts at Offset, with fields at bytes 0, 1, 2 to 5 and 6. The first group
    /// header sits at Offset plus the acting block length.
    /// </summary>
    public sealed class SupportedMarketDataMessage2 : ISbeMessage
    {
        /// <summary>
        /// 7 is the sum of the root field widths: 1 + 1 + 4 + 1 bytes.
        /// </summary>
        public const ushort Block_Length = (ushort)7;
        public const ushort Template_Id = (ushort)6;
        public const ushort Schema_Id = (ushort)1;
        public const ushort Schema_Version = (ushort)5;
        public const string Semantic_Type = "";

        /// <summary>
        /// Always this instance. It is handed to every group, so each group reads and moves this
        /// message's Limit rather than keeping its own position.
        /// </summary>
        private readonly SupportedMarketDataMessage2 _parentMessage;
        private DirectBuffer _buffer;
        private int _offset;
        /// <summary>
        /// End of everything encoded or decoded so far. Each group header and entry is placed at
        /// this value and then pushes it forward.
        /// </summary>
        private int _limit;
        /// <summary>
        /// Distance from Offset to the first group header: 7 when encoding, or the value the caller
        /// took from the message header when decoding.
        /// </summary>
        private int _actingBlockLength;
        /// <summary>
        /// Passed on to each group when it is wrapped for decoding.
        /// </summary>
        private int _actingVersion;

        /// <summary>
        /// No buffer is attached here, so one of the Wrap methods must run before any field, group
        /// or Limit access.
        /// </summary>
        public SupportedMarketDataMessage2()
        {
            this._parentMessage = this;
        }

        /// <summary>
        /// Worked example: headerSize 8 gives 8 + 7 + 4 * 4 = 31 bytes, so the root block is at 8
        /// to 14 and Limit is 15. After four groups are wrapped with count 0, Limit reaches 31, the
        /// full buffer length.
        /// </summary>
        public SupportedMarketDataMessage2(int headerSize) : this()
        {
            // The buffer holds the header, the 7-byte root block and the four group headers only,
            // since the whole buffer is sent; entries need a buffer sized by their count.
            WrapForEncode(new DirectBuffer(headerSize + Block_Length
                + ExchangesGroup.SbeHeaderSize + ContractsGroup.SbeHeaderSize
                + ExcludeExchangesGroup.SbeHeaderSize + ExcludeContractsGroup.SbeHeaderSize), headerSize);
        }

        /// <summary>
        /// These instance properties return the same values as the constants above, and
        /// WrapForEncode takes its acting block length and version from them.
        /// </summary>
        public ushort BlockLength
        {
            get { return (ushort)7; }
        }
        
        public ushort TemplateId
        {
            get { return (ushort)6; }
        }
        
        public ushort SchemaId
        {
            get { return (ushort)1; }
        }
        
        public ushort SchemaVersion
        {
            get { return (ushort)5; }
        }
        
        public string SemanticType
        {
            get { return ""; }
        }
        
        public DirectBuffer DirectBuffer
        {
            get { return _buffer; }
        }
        
        public int Offset { get { return _offset; } }
        
        /// <summary>
        /// Puts the cursor right after the root block so the first group header follows it. For
        /// example, offset 8 gives Limit 15. Existing buffer bytes are left as they are; only the
        /// setters write fields.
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
        /// The cursor is placed by the caller's block length, not by 7. A sender block of 9 bytes
        /// at offset 8 puts Limit at 17, skipping the 2 unknown bytes, while the four fields are
        /// still read at fixed offsets 0 to 6.
        /// </summary>
        public void WrapForDecode(DirectBuffer buffer, int offset,
            int actingBlockLength, int actingVersion)
        {
            _buffer = buffer;
            _offset = offset;
            _actingBlockLength = actingBlockLength;
            _actingVersion = actingVersion;
            Limit = offset + _actingBlockLength;
        }

        /// <summary>
        /// Bytes from the root block start to the cursor. For a root block with four empty groups
        /// this is 7 + 16 = 23; two exchange entries add 2 * 32 for 87.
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
            // Every cursor move made by the groups comes through here, so each new end position is
            // given to the buffer's CheckLimit before it is stored.
            set
            {
                _buffer.CheckLimit(value);
                _limit = value;
            }
        }
        
        /// <summary>
        /// Signed byte at offset 0, cast straight to the enum. A C# enum cast does not reject
        /// values that have no named member.
        /// </summary>
        public SbeInstrumentTypes InstrumentType
        {
            get
            {
                return (SbeInstrumentTypes)_buffer.Int8Get(_offset);
            }
            set
            {
                _buffer.Int8Put(_offset, (sbyte)value);
            }
        }
        
        
        /// <summary>
        /// Unsigned byte at offset 1, cast to the enum without range checks.
        /// </summary>
        public SbeMarketDataSubscriptionTypes MarketDataType
        {
            get
            {
                return (SbeMarketDataSubscriptionTypes)_buffer.Uint8Get(_offset + 1);
            }
            set
            {
                _buffer.Uint8Put(_offset + 1, (byte)value);
            }
        }
        
        
        /// <summary>
        /// The lowest int marks the field as empty, so the smallest real value is one above it.
        /// </summary>
        public const int InstrumentsCountNullValue = -2147483648;
        
        public const int InstrumentsCountMinValue = -2147483647;
        
        public const int InstrumentsCountMaxValue = 2147483647;
        
        /// <summary>
        /// Four bytes at offsets 2 to 5, little-endian whatever the host byte order.
        /// </summary>
        public int InstrumentsCount
        {
            get
            {
                return _buffer.Int32GetLittleEndian(_offset + 2);
            }
            set
            {
                _buffer.Int32PutLittleEndian(_offset + 2, value);
            }
        }
        
        
        /// <summary>
        /// Unsigned byte at offset 6, the last byte of the 7-byte block.
        /// </summary>
        public SbeBooleanTypes SearchContractsRequired
        {
            get
            {
                return (SbeBooleanTypes)_buffer.Uint8Get(_offset + 6);
            }
            set
            {
                _buffer.Uint8Put(_offset + 6, (byte)value);
            }
        }
        
        
        public const long ExchangesId = 5L;
        
        /// <summary>
        /// Single flyweight reused for every read or write of this group in this message.
        /// </summary>
        private readonly ExchangesGroup _exchanges = new ExchangesGroup();
        
        /// <summary>
        /// Each get wraps the group again: it reads a header at the current Limit and advances
        /// Limit by 4. Read this property once per decode, and only after the previous group's
        /// entries have all been stepped through with Next; a second get reads the wrong bytes as a
        /// header.
        /// </summary>
        public ExchangesGroup Exchanges
        {
            get
            {
                _exchanges.WrapForDecode(_parentMessage, _buffer, _actingVersion);
                return _exchanges;
            }
        }
        
        /// <summary>
        /// Writes this group's header at the current Limit. Afterwards, call Next once per entry
        /// and set its field before wrapping the next group, so that the entries follow the header.
        /// </summary>
        public ExchangesGroup ExchangesCount(int count)
        {
            _exchanges.WrapForEncode(_parentMessage, _buffer, count);
            return _exchanges;
        }

        public const long ContractsId = 6L;
        
        private readonly ContractsGroup _contracts = new ContractsGroup();
        
        /// <summary>
        /// Same cursor rule as Exchanges: each get consumes a 4-byte header at Limit, so fetch it
        /// once and only when the cursor sits at this group.
        /// </summary>
        public ContractsGroup Contracts
        {
            get
            {
                _contracts.WrapForDecode(_parentMessage, _buffer, _actingVersion);
                return _contracts;
            }
        }
        
        /// <summary>
        /// Writes the header at the current Limit. All of this group's entries must be filled
        /// through Next before another group is started.
        /// </summary>
        public ContractsGroup ContractsCount(int count)
        {
            _contracts.WrapForEncode(_parentMessage, _buffer, count);
            return _contracts;
        }

        public const long ExcludeExchangesId = 7L;
        
        private readonly ExcludeExchangesGroup _excludeExchanges = new ExcludeExchangesGroup();
        
        /// <summary>
        /// Each get reads a header at Limit and moves past it. Calling it twice in one decode
        /// misreads the buffer.
        /// </summary>
        public ExcludeExchangesGroup ExcludeExchanges
        {
            get
            {
                _excludeExchanges.WrapForDecode(_parentMessage, _buffer, _actingVersion);
                return _excludeExchanges;
            }
        }
        
        /// <summary>
        /// Header goes at the current Limit. The count fixes how many Next calls must follow before
        /// the next group.
        /// </summary>
        public ExcludeExchangesGroup ExcludeExchangesCount(int count)
        {
            _excludeExchanges.WrapForEncode(_parentMessage, _buffer, count);
            return _excludeExchanges;
        }

        public const long ExcludeContractsId = 8L;
        
        private readonly ExcludeContractsGroup _excludeContracts = new ExcludeContractsGroup();
        
        /// <summary>
        /// Same single-use rule: each get consumes one header from the cursor.
        /// </summary>
        public ExcludeContractsGroup ExcludeContracts
        {
            get
            {
                _excludeContracts.WrapForDecode(_parentMessage, _buffer, _actingVersion);
                return _excludeContracts;
            }
        }
        
        /// <summary>
        /// Writes the header at Limit. Entries are claimed afterwards through Next, one per counted
        /// item.
        /// </summary>
        public ExcludeContractsGroup ExcludeContractsCount(int count)
        {
            _excludeContracts.WrapForEncode(_parentMessage, _buffer, count);
            return _excludeContracts;
        }

        /// <summary>
        /// Flyweight over one group: a 4-byte header, then Count entries of ActingBlockLength bytes
        /// each. The 32-byte contract field sits at the start of each entry.
        /// </summary>
        public sealed class ContractsGroup
        {

            private SupportedMarketDataMessage2 _parentMessage;
            private DirectBuffer _buffer;
            private int _blockLength;
            private int _actingVersion;
            private int _count;
            /// <summary>
            /// -1 before the first Next, so index 0 is the first entry claimed.
            /// </summary>
            private int _index;
            /// <summary>
            /// Start of the current entry; it is assigned only in Next.
            /// </summary>
            private int _offset;
            /// <summary>
            /// Reads or writes the 4-byte header holding the entry block length and the entry
            /// count.
            /// </summary>
            private readonly GroupSizeEncoding _dimensions = new GroupSizeEncoding();

            /// <summary>
            /// Stride between entries: 32 after encoding, or the header's value after decoding.
            /// </summary>
            public int ActingBlockLength { get { return _blockLength; } }
            
            public int Count { get { return _count; } } 
            
            public const int SbeBlockLength = 32;
            public const int SbeHeaderSize = 4;
 
            /// <summary>
            /// The header's block length, not SbeBlockLength, becomes the stride. A sender using
            /// 40-byte entries therefore has 8 trailing bytes per entry skipped by Next while the
            /// field is still read from the entry start.
            /// </summary>
            public void WrapForDecode(SupportedMarketDataMessage2 parentMessage, DirectBuffer buffer, int actingVersion)
            {
                _parentMessage = parentMessage;
                _buffer = buffer;
                _dimensions.Wrap(buffer, parentMessage.Limit, actingVersion);
                _blockLength = _dimensions.BlockLength;
                _count = _dimensions.NumInGroup;
                _actingVersion = actingVersion;
                _index = -1;
                _parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
            }
 
            /// <summary>
            /// The unsigned cast makes negative counts wrap to huge values, so one test rejects
            /// both. For example, -1 becomes 4294967295 and throws, while 0 to 65534 pass and 0
            /// writes an empty group.
            /// </summary>
            public void WrapForEncode(SupportedMarketDataMessage2 parentMessage, DirectBuffer buffer, int count)
            {
                if ((uint)count > 65534)
                {
                    throw new ArgumentOutOfRangeException("count", count, "count is out of range");
                }
                _parentMessage = parentMessage;
                _buffer = buffer;
                _dimensions.Wrap(buffer, parentMessage.Limit, _actingVersion);
                _dimensions.BlockLength = (ushort)32;
                _dimensions.NumInGroup = (ushort)count;
                _index = -1;
                _count = count;
                _blockLength = 32;
                parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
            }
 
            /// <summary>
            /// Yields this same instance after each Next, so values must be read inside the loop.
            /// Once the entries are used up, HasNext stays false and another foreach on the same
            /// wrap yields nothing.
            /// </summary>
            public IEnumerator GetEnumerator()
            {
                while (HasNext)
                {
                    yield return Next();
                }
            }
            
            /// <summary>
            /// 0 marks an empty character, and 32 to 126 is the printable ASCII range. The setters
            /// below do not enforce this range.
            /// </summary>
            public const byte ContractNullValue = (byte)0;
            public const byte ContractMinValue = (byte)32;
            public const byte ContractMaxValue = (byte)126;
            public const int ContractLength = 32;

            /// <summary>
            /// Reads one byte of the current entry's field, so Next must have been called first.
            /// Indexes outside 0 to 31 throw before the buffer is touched.
            /// </summary>
            public byte GetContract(int index)
            {
                if (index < 0 || index >= 32)
                {
                    throw new IndexOutOfRangeException("index out of range: index=" + index);
                }

                return (byte)_buffer.CharGet(_offset + index);
            }

            /// <summary>
            /// Writes one byte of the current entry's field without checking it against the min and
            /// max constants.
            /// </summary>
            public void SetContract(int index, byte value)
            {
                if (index < 0 || index >= 32)
                {
                    throw new IndexOutOfRangeException("index out of range: index=" + index);
                }

                _buffer.CharPut(_offset + index, (byte)value);
            }

            public const string ContractCharacterEncoding = "US-ASCII";    

            /// <summary>
            /// Always copies all 32 bytes, so dst needs 32 bytes free from dstOffset. With dst of
            /// length 40, dstOffset may be 0 to 8, and 9 throws. Returns 32.
            /// </summary>
            public int GetContract(byte[] dst, int dstOffset)
            {
                const int length = 32;
                if (dstOffset < 0 || dstOffset > (dst.Length - length))
                {
                    throw new IndexOutOfRangeException("dstOffset out of range for copy: offset=" + dstOffset);
                }

                _buffer.GetBytes(_offset, dst, dstOffset, length);
                return length;
            }

            /// <summary>
            /// Copies src.Length - srcOffset bytes to the start of the field. For example, a 5-byte
            /// src with srcOffset 2 writes 3 bytes at entry bytes 0 to 2. The size check uses the
            /// whole array length, not the copied part, and this method writes no padding after the
            /// copied bytes.
            /// </summary>
            public void SetContract(byte[] src, int srcOffset = 0)
            {
                const int length = 32;
                if (srcOffset < 0 || srcOffset > src.Length)
                {
                    throw new IndexOutOfRangeException("srcOffset out of range for copy: offset=" + srcOffset);
                }
                if (src.Length > length)
                {
                    throw new ArgumentOutOfRangeException("string too large for copy: byte length=" + src.Length);
                }

                _buffer.SetBytes(_offset, src, srcOffset, src.Length - srcOffset);
            }

            public bool HasNext
            {
                // True while fewer than Count entries have been claimed. With Count 0 it is false
                // at once.
                get { return (_index + 1) < _count; }
            }

            /// <summary>
            /// Trace with Count 2, stride 32 and Limit 19 after the header: the first call sets
            /// offset 19 and Limit 51, the second sets offset 51 and Limit 83, and a third throws
            /// InvalidOperationException with the cursor unchanged.
            /// </summary>
            public ContractsGroup Next()
            {
                if (_index + 1 >= _count)
                {
                    throw new InvalidOperationException();
                }

                _offset = _parentMessage.Limit;
                _parentMessage.Limit = _offset + _blockLength;
                ++_index;

                return this;
            }

        }
        
        /// <summary>
        /// Same layout and cursor rules as ContractsGroup, with the 32-byte field named exchange.
        /// </summary>
        public sealed class ExchangesGroup
        {

            private SupportedMarketDataMessage2 _parentMessage;
            private DirectBuffer _buffer;
            private int _blockLength;
            private int _actingVersion;
            private int _count;
            /// <summary>
            /// -1 until the first Next claims entry 0.
            /// </summary>
            private int _index;
            /// <summary>
            /// Entry start, set only by Next. Field accessors before the first Next do not point at
            /// any entry of this group.
            /// </summary>
            private int _offset;
            private readonly GroupSizeEncoding _dimensions = new GroupSizeEncoding();

            public int ActingBlockLength { get { return _blockLength; } }
            
            public int Count { get { return _count; } } 
            
            public const int SbeBlockLength = 32;
            public const int SbeHeaderSize = 4;
 
            /// <summary>
            /// Count and stride come from the header at the parent's Limit. The header's stride is
            /// used even if it differs from 32, so Next stays aligned with the sender's entries.
            /// </summary>
            public void WrapForDecode(SupportedMarketDataMessage2 parentMessage, DirectBuffer buffer, int actingVersion)
            {
                _parentMessage = parentMessage;
                _buffer = buffer;
                _dimensions.Wrap(buffer, parentMessage.Limit, actingVersion);
                _blockLength = _dimensions.BlockLength;
                _count = _dimensions.NumInGroup;
                _actingVersion = actingVersion;
                _index = -1;
                _parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
            }
 
            /// <summary>
            /// The unsigned comparison rejects negative counts and anything above 65534 in one
            /// step. The header is written before Limit moves 4 bytes past it.
            /// </summary>
            public void WrapForEncode(SupportedMarketDataMessage2 parentMessage, DirectBuffer buffer, int count)
            {
                if ((uint)count > 65534)
                {
                    throw new ArgumentOutOfRangeException("count", count, "count is out of range");
                }
                _parentMessage = parentMessage;
                _buffer = buffer;
                _dimensions.Wrap(buffer, parentMessage.Limit, _actingVersion);
                _dimensions.BlockLength = (ushort)32;
                _dimensions.NumInGroup = (ushort)count;
                _index = -1;
                _count = count;
                _blockLength = 32;
                parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
            }
 
            /// <summary>
            /// Returns this instance repeatedly. Each step consumes an entry by moving the parent's
            /// Limit, so the enumeration cannot be replayed without wrapping again.
            /// </summary>
            public IEnumerator GetEnumerator()
            {
                while (HasNext)
                {
                    yield return Next();
                }
            }
            
            /// <summary>
            /// Null is 0, and 32 to 126 covers printable ASCII. Nothing in this class checks
            /// written bytes against these limits.
            /// </summary>
            public const byte ExchangeNullValue = (byte)0;
            public const byte ExchangeMinValue = (byte)32;
            public const byte ExchangeMaxValue = (byte)126;
            public const int ExchangeLength = 32;

            /// <summary>
            /// Reads one byte of the current entry's exchange field; indexes outside 0 to 31 throw.
            /// </summary>
            public byte GetExchange(int index)
            {
                if (index < 0 || index >= 32)
                {
                    throw new IndexOutOfRangeException("index out of range: index=" + index);
                }

                return (byte)_buffer.CharGet(_offset + index);
            }

            /// <summary>
            /// Writes one byte at the current entry offset plus index, with no check of the byte
            /// value.
            /// </summary>
            public void SetExchange(int index, byte value)
            {
                if (index < 0 || index >= 32)
                {
                    throw new IndexOutOfRangeException("index out of range: index=" + index);
                }

                _buffer.CharPut(_offset + index, (byte)value);
            }

            public const string ExchangeCharacterEncoding = "US-ASCII";    

            /// <summary>
            /// Needs 32 free bytes in dst from dstOffset, since the full field is always copied.
            /// Returns that length.
            /// </summary>
            public int GetExchange(byte[] dst, int dstOffset)
            {
                const int length = 32;
                if (dstOffset < 0 || dstOffset > (dst.Length - length))
                {
                    throw new IndexOutOfRangeException("dstOffset out of range for copy: offset=" + dstOffset);
                }

                _buffer.GetBytes(_offset, dst, dstOffset, length);
                return length;
            }

            /// <summary>
            /// Writes src.Length - srcOffset bytes from the entry start. srcOffset equal to
            /// src.Length is allowed and copies nothing, and arrays longer than 32 throw even when
            /// the copied slice would fit.
            /// </summary>
            public void SetExchange(byte[] src, int srcOffset = 0)
            {
                const int length = 32;
                if (srcOffset < 0 || srcOffset > src.Length)
                {
                    throw new IndexOutOfRangeException("srcOffset out of range for copy: offset=" + srcOffset);
                }
                if (src.Length > length)
                {
                    throw new ArgumentOutOfRangeException("string too large for copy: byte length=" + src.Length);
                }

                _buffer.SetBytes(_offset, src, srcOffset, src.Length - srcOffset);
            }

            public bool HasNext
            {
                // Compares the next index with Count, so it never advances anything itself.
                get { return (_index + 1) < _count; }
            }

            /// <summary>
            /// Takes the entry at the current Limit and moves Limit by the stride. Calls beyond
            /// Count throw before any state changes.
            /// </summary>
            public ExchangesGroup Next()
            {
                if (_index + 1 >= _count)
                {
                    throw new InvalidOperationException();
                }

                _offset = _parentMessage.Limit;
                _parentMessage.Limit = _offset + _blockLength;
                ++_index;

                return this;
            }

        }
        
        /// <summary>
        /// Same layout and cursor rules as ContractsGroup: a header, then entries whose first 32
        /// bytes are the contract field.
        /// </summary>
        public sealed class ExcludeContractsGroup
        {

            private SupportedMarketDataMessage2 _parentMessage;
            private DirectBuffer _buffer;
            private int _blockLength;
            private int _actingVersion;
            private int _count;
            /// <summary>
            /// Starts at -1 on every wrap, so iteration restarts from the first entry.
            /// </summary>
            private int _index;
            /// <summary>
            /// Set by Next to the entry's start; all field accessors add their index to it.
            /// </summary>
            private int _offset;
            private readonly GroupSizeEncoding _dimensions = new GroupSizeEncoding();

            public int ActingBlockLength { get { return _blockLength; } }
            
            public int Count { get { return _count; } } 
            
            public const int SbeBlockLength = 32;
            public const int SbeHeaderSize = 4;
 
            /// <summary>
            /// Reads count and stride from the header at the parent's Limit, then moves Limit past
            /// the 4 header bytes so the first Next lands on entry 0.
            /// </summary>
            public void WrapForDecode(SupportedMarketDataMessage2 parentMessage, DirectBuffer buffer, int actingVersion)
            {
                _parentMessage = parentMessage;
                _buffer = buffer;
                _dimensions.Wrap(buffer, parentMessage.Limit, actingVersion);
                _blockLength = _dimensions.BlockLength;
                _count = _dimensions.NumInGroup;
                _actingVersion = actingVersion;
                _index = -1;
                _parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
            }
 
            /// <summary>
            /// Negative or over-65534 counts throw before anything is written. Otherwise the header
            /// is written at Limit with block length 32.
            /// </summary>
            public void WrapForEncode(SupportedMarketDataMessage2 parentMessage, DirectBuffer buffer, int count)
            {
                if ((uint)count > 65534)
                {
                    throw new ArgumentOutOfRangeException("count", count, "count is out of range");
                }
                _parentMessage = parentMessage;
                _buffer = buffer;
                _dimensions.Wrap(buffer, parentMessage.Limit, _actingVersion);
                _dimensions.BlockLength = (ushort)32;
                _dimensions.NumInGroup = (ushort)count;
                _index = -1;
                _count = count;
                _blockLength = 32;
                parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
            }
 
            /// <summary>
            /// Each yielded value is the same object positioned on the next entry.
            /// </summary>
            public IEnumerator GetEnumerator()
            {
                while (HasNext)
                {
                    yield return Next();
                }
            }
            
            /// <summary>
            /// 0 is the null character, and 32 to 126 is printable ASCII; the field is a fixed 32
            /// bytes.
            /// </summary>
            public const byte ContractNullValue = (byte)0;
            public const byte ContractMinValue = (byte)32;
            public const byte ContractMaxValue = (byte)126;
            public const int ContractLength = 32;

            /// <summary>
            /// Index is relative to the current entry, so call Next before reading.
            /// </summary>
            public byte GetContract(int index)
            {
                if (index < 0 || index >= 32)
                {
                    throw new IndexOutOfRangeException("index out of range: index=" + index);
                }

                return (byte)_buffer.CharGet(_offset + index);
            }

            /// <summary>
            /// Range check covers only the index; any byte value is stored.
            /// </summary>
            public void SetContract(int index, byte value)
            {
                if (index < 0 || index >= 32)
                {
                    throw new IndexOutOfRangeException("index out of range: index=" + index);
                }

                _buffer.CharPut(_offset + index, (byte)value);
            }

            public const string ContractCharacterEncoding = "US-ASCII";    

            /// <summary>
            /// Copies the whole 32-byte field into dst, which must have room from dstOffset.
            /// </summary>
            public int GetContract(byte[] dst, int dstOffset)
            {
                const int length = 32;
                if (dstOffset < 0 || dstOffset > (dst.Length - length))
                {
                    throw new IndexOutOfRangeException("dstOffset out of range for copy: offset=" + dstOffset);
                }

                _buffer.GetBytes(_offset, dst, dstOffset, length);
                return length;
            }

            /// <summary>
            /// Copies from srcOffset to the end of src into the field start. The length test is on
            /// the whole array, which may be at most 32 bytes.
            /// </summary>
            public void SetContract(byte[] src, int srcOffset = 0)
            {
                const int length = 32;
                if (srcOffset < 0 || srcOffset > src.Length)
                {
                    throw new IndexOutOfRangeException("srcOffset out of range for copy: offset=" + srcOffset);
                }
                if (src.Length > length)
                {
                    throw new ArgumentOutOfRangeException("string too large for copy: byte length=" + src.Length);
                }

                _buffer.SetBytes(_offset, src, srcOffset, src.Length - srcOffset);
            }

            public bool HasNext
            {
                // False immediately for an empty group, so a foreach does nothing.
                get { return (_index + 1) < _count; }
            }

            /// <summary>
            /// Claims the entry at Limit and advances Limit by the stride. After Count entries it
            /// throws without moving the cursor.
            /// </summary>
            public ExcludeContractsGroup Next()
            {
                if (_index + 1 >= _count)
                {
                    throw new InvalidOperationException();
                }

                _offset = _parentMessage.Limit;
                _parentMessage.Limit = _offset + _blockLength;
                ++_index;

                return this;
            }

        }
        
        /// <summary>
        /// Same layout and cursor rules as ContractsGroup, with a 32-byte exchange field per entry.
        /// </summary>
        public sealed class ExcludeExchangesGroup
        {

            private SupportedMarketDataMessage2 _parentMessage;
            private DirectBuffer _buffer;
            private int _blockLength;
            private int _actingVersion;
            private int _count;
            /// <summary>
            /// -1 before the first Next; Next moves it to the current entry number.
            /// </summary>
            private int _index;
            /// <summary>
            /// Assigned only by Next, so exchange accessors need Next to have run for the entry
            /// they mean.
            /// </summary>
            private int _offset;
            private readonly GroupSizeEncoding _dimensions = new GroupSizeEncoding();

            public int ActingBlockLength { get { return _blockLength; } }
            
            public int Count { get { return _count; } } 
            
            public const int SbeBlockLength = 32;
            public const int SbeHeaderSize = 4;
 
            /// <summary>
            /// Uses the header's stride and count. Entries longer than 32 bytes have their extra
            /// bytes skipped by Next.
            /// </summary>
            public void WrapForDecode(SupportedMarketDataMessage2 parentMessage, DirectBuffer buffer, int actingVersion)
            {
                _parentMessage = parentMessage;
                _buffer = buffer;
                _dimensions.Wrap(buffer, parentMessage.Limit, actingVersion);
                _blockLength = _dimensions.BlockLength;
                _count = _dimensions.NumInGroup;
                _actingVersion = actingVersion;
                _index = -1;
                _parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
            }
 
            /// <summary>
            /// Negative counts wrap under the unsigned cast and fail the same test as counts above
            /// 65534.
            /// </summary>
            public void WrapForEncode(SupportedMarketDataMessage2 parentMessage, DirectBuffer buffer, int count)
            {
                if ((uint)count > 65534)
                {
                    throw new ArgumentOutOfRangeException("count", count, "count is out of range");
                }
                _parentMessage = parentMessage;
                _buffer = buffer;
                _dimensions.Wrap(buffer, parentMessage.Limit, _actingVersion);
                _dimensions.BlockLength = (ushort)32;
                _dimensions.NumInGroup = (ushort)count;
                _index = -1;
                _count = count;
                _blockLength = 32;
                parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
            }
 
            /// <summary>
            /// Yields this instance per entry; read the field before the loop advances.
            /// </summary>
            public IEnumerator GetEnumerator()
            {
                while (HasNext)
                {
                    yield return Next();
                }
            }
            
            /// <summary>
            /// 0 marks null, and 32 to 126 is printable ASCII; the setters do not enforce it.
            /// </summary>
            public const byte ExchangeNullValue = (byte)0;
            public const byte ExchangeMinValue = (byte)32;
            public const byte ExchangeMaxValue = (byte)126;
            public const int ExchangeLength = 32;

            /// <summary>
            /// Reads the byte at the current entry start plus index, for index 0 to 31.
            /// </summary>
            public byte GetExchange(int index)
            {
                if (index < 0 || index >= 32)
                {
                    throw new IndexOutOfRangeException("index out of range: index=" + index);
                }

                return (byte)_buffer.CharGet(_offset + index);
            }

            /// <summary>
            /// Writes the byte at the current entry start plus index; only the index is checked.
            /// </summary>
            public void SetExchange(int index, byte value)
            {
                if (index < 0 || index >= 32)
                {
                    throw new IndexOutOfRangeException("index out of range: index=" + index);
                }

                _buffer.CharPut(_offset + index, (byte)value);
            }

            public const string ExchangeCharacterEncoding = "US-ASCII";    

            /// <summary>
            /// Always copies 32 bytes and returns 32; dst must hold them from dstOffset.
            /// </summary>
            public int GetExchange(byte[] dst, int dstOffset)
            {
                const int length = 32;
                if (dstOffset < 0 || dstOffset > (dst.Length - length))
                {
                    throw new IndexOutOfRangeException("dstOffset out of range for copy: offset=" + dstOffset);
                }

                _buffer.GetBytes(_offset, dst, dstOffset, length);
                return length;
            }

            /// <summary>
            /// Copies src.Length - srcOffset bytes to the field start; arrays longer than 32 bytes
            /// throw.
            /// </summary>
            public void SetExchange(byte[] src, int srcOffset = 0)
            {
                const int length = 32;
                if (srcOffset < 0 || srcOffset > src.Length)
                {
                    throw new IndexOutOfRangeException("srcOffset out of range for copy: offset=" + srcOffset);
                }
                if (src.Length > length)
                {
                    throw new ArgumentOutOfRangeException("string too large for copy: byte length=" + src.Length);
                }

                _buffer.SetBytes(_offset, src, srcOffset, src.Length - srcOffset);
            }

            public bool HasNext
            {
                // True while another entry remains. It reads state only and moves nothing.
                get { return (_index + 1) < _count; }
            }

            /// <summary>
            /// Sets the entry start to the current Limit, moves Limit by the stride and counts the
            /// entry. Calling past Count throws.
            /// </summary>
            public ExcludeExchangesGroup Next()
            {
                if (_index + 1 >= _count)
                {
                    throw new InvalidOperationException();
                }

                _offset = _parentMessage.Limit;
                _parentMessage.Limit = _offset + _blockLength;
                ++_index;

                return this;
            }

        }
        
    }
}
