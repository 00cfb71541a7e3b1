/*
 * Reads and writes one Simple Binary Encoding message in place over a DirectBuffer. The message
 * has an 8-byte root block holding a little-endian request id, then one repeating group: a 4-byte
 * header followed by fixed 145-byte entries describing contracts. The message and its nested
 * ItemsGroup share one cursor, the message's Limit. Wrapping the message sets Limit to the end of
 * the root block, opening the group moves it past the group header, and each Next moves it past
 * one entry. So the message must be wrapped first, then the group opened once, then Next called
 * before each entry's fields are touched.
 */
using System;
using BRARIVIA.Core.Sbe;
using BRARIVIA.Core.Sbe.Messages;

namespace BRARIVIA.Core.Sbe.Messages;

public sealed class ContractsDefinitionsMessage : ISbeMessage
{
    public const ushort Block_Length = (ushort)8;
    public const ushort Template_Id = (ushort)11;
    public const ushort Schema_Id = (ushort)1;
    public const ushort Schema_Version = (ushort)5;
    public const string Semantic_Type = "";

    /// <summary>
    /// Always this instance, handed to the group so the group can read and move this message's
    /// Limit.
    /// </summary>
    private readonly ContractsDefinitionsMessage _parentMessage;
    private DirectBuffer _buffer;
    private int _offset;
    private int _limit;
    /// <summary>
    /// Block length in use for the current wrap: the own 8 when encoding, the sender's value when
    /// decoding.
    /// </summary>
    private int _actingBlockLength;
    private int _actingVersion;

    public ContractsDefinitionsMessage()
    {
        _parentMessage = this;
    }

    /// <summary>
    /// Allocates only the header space plus the 8-byte root block and wraps at offset headerSize,
    /// so the root starts right after room left for a header; e.g. headerSize 8 gives a 16-byte
    /// buffer with the root block at bytes 8..15 and Limit 16.
    /// </summary>
    public ContractsDefinitionsMessage(int headerSize) : this() => WrapForEncode(new DirectBuffer(headerSize + Block_Length), headerSize);

    public ushort BlockLength => Block_Length;

    public ushort TemplateId => Template_Id;

    public ushort SchemaId => Schema_Id;

    public ushort SchemaVersion => Schema_Version;

    public string SemanticType => Semantic_Type;

    public DirectBuffer DirectBuffer => _buffer;

    public int Offset => _offset;

    /// <summary>
    /// Encoding always uses this schema's own block length and version, so the group will be
    /// written right after the 8-byte root block.
    /// </summary>
    public void WrapForEncode(DirectBuffer buffer, int offset)
    {
        _buffer = buffer;
        _offset = offset;
        _actingBlockLength = Block_Length;
        _actingVersion = Schema_Version;
        Limit = offset + _actingBlockLength;
    }

    /// <summary>
    /// Uses the sender's block length, so the group is found after the block the sender actually
    /// wrote; e.g. offset 8 with actingBlockLength 16 puts Limit at 24, skipping 8 bytes this
    /// version does not read.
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
    /// Grows as group headers and entries are read or written, since they all push Limit forward.
    /// </summary>
    public int Size => _limit - _offset;

    public int Limit
    {
        get
        {
            return _limit;
        }

        set
        {
            // The buffer's CheckLimit runs before the store, so if it throws, _limit keeps its old
            // value.
            _buffer.CheckLimit(value);
            _limit = value;
        }
    }

    /// <summary>
    /// The null marker is long.MinValue, so the valid range starts one above it.
    /// </summary>
    public const long RequestIdNullValue = -9223372036854775808L;
    public const long RequestIdMinValue = -9223372036854775807L;
    public const long RequestIdMaxValue = 9223372036854775807L;

    public long RequestId
    {
        get
        {
            // The request id is the only root field and fills the 8 bytes at the start of the
            // block.
            return _buffer.Int64GetLittleEndian(_offset + 0);
        }

        set
        {
            _buffer.Int64PutLittleEndian(_offset + 0, value);
        }
    }
    public const long ItemsId = 2;
    /// <summary>
    /// One group object is reused; every call to Items or ItemsCount rewraps this same instance.
    /// </summary>
    private readonly ItemsGroup _items = new ItemsGroup();

    public ItemsGroup Items
    {
        get
        {
            // Each access reads a group header at the message's current Limit and moves Limit past
            // it, so it is read once, directly after the root block, before any entry.
            _items.WrapForDecode(_parentMessage, _buffer, _actingVersion);
            return _items;
        }
    }

    public ItemsGroup ItemsCount(int count)
    {
        // Writes the group header at the current Limit, so it is called after the root fields are
        // set and before the first Next.
        _items.WrapForEncode(_parentMessage, _buffer, count);
        return _items;
    }

    public sealed class ItemsGroup : IContractDefinitionItemGroup, IContractItemGroup
    {
        private readonly GroupSizeEncoding _dimensions = new GroupSizeEncoding();
        private ContractsDefinitionsMessage _parentMessage;
        private DirectBuffer _buffer;
        private int _blockLength;
        private int _actingVersion;
        private int _count;
        /// <summary>
        /// Starts at -1 after a wrap, so the first Next moves to entry 0.
        /// </summary>
        private int _index;
        private int _offset;

        /// <summary>
        /// Sum of the packed field sizes: 8 id + 16 code + 16 exchange + 64 name + 1 type + 4
        /// doubles of 8 + 8 expiration = 145.
        /// </summary>
        public const int SbeBlockLength = 145;
        /// <summary>
        /// Header holds the entry block length and the entry count, each written as a ushort.
        /// </summary>
        public const int SbeHeaderSize = 4;

        public const long ContractIdNullValue = -9223372036854775808L;
        public const long ContractIdMinValue = -9223372036854775807L;
        public const long ContractIdMaxValue = 9223372036854775807L;


        /// <summary>
        /// A zero byte marks null; set characters are expected in the printable ASCII range 0x20 to
        /// 0x7e.
        /// </summary>
        public const byte CodeNullValue = (byte)0x0;
        public const byte CodeMinValue = (byte)0x20;
        public const byte CodeMaxValue = (byte)0x7e;

        public const int CodeLength = 16;

        public const string CodeCharacterEncoding = "US-ASCII";


        public const byte ExchangeNullValue = (byte)0x0;
        public const byte ExchangeMinValue = (byte)0x20;
        public const byte ExchangeMaxValue = (byte)0x7e;

        public const int ExchangeLength = 16;

        public const string ExchangeCharacterEncoding = "US-ASCII";


        public const byte NameNullValue = (byte)0x0;
        public const byte NameMinValue = (byte)0x20;
        public const byte NameMaxValue = (byte)0x7e;

        public const int NameLength = 64;

        public const string NameCharacterEncoding = "US-ASCII";


        /// <summary>
        /// NaN marks a missing double; the minimum is the smallest positive subnormal double, so
        /// the range holds only positive values.
        /// </summary>
        public const double TickSizeNullValue = double.NaN;
        public const double TickSizeMinValue = 4.9E-324D;
        public const double TickSizeMaxValue = 1.7976931348623157E308D;


        public const double TickCostNullValue = double.NaN;
        public const double TickCostMinValue = 4.9E-324D;
        public const double TickCostMaxValue = 1.7976931348623157E308D;


        public const double MinLotNullValue = double.NaN;
        public const double MinLotMinValue = 4.9E-324D;
        public const double MinLotMaxValue = 1.7976931348623157E308D;


        public const double LotSizeNullValue = double.NaN;
        public const double LotSizeMinValue = 4.9E-324D;
        public const double LotSizeMaxValue = 1.7976931348623157E308D;


        /// <summary>
        /// All bits set marks a missing expiration, so the largest usable value is one below it.
        /// </summary>
        public const ulong ExpirationNullValue = (ulong)0xffffffffffffffffUL;
        public const ulong ExpirationMinValue = (ulong)0x0L;
        public const ulong ExpirationMaxValue = (ulong)0xfffffffffffffffeUL;

        public ItemsGroup()
        {
        }

        public void WrapForDecode(ContractsDefinitionsMessage parentMessage, DirectBuffer buffer, int actingVersion)
        {
            _parentMessage = parentMessage;
            _buffer = buffer;
            _dimensions.Wrap(buffer, parentMessage.Limit, actingVersion);
            // Entries are stepped by the block length from the header, not by SbeBlockLength, so
            // entries written with a longer block are still walked correctly.
            _blockLength = _dimensions.BlockLength;
            _count = _dimensions.NumInGroup;
            _actingVersion = actingVersion;
            _index = -1;
            // Moves the shared cursor past the 4-byte header, so the first Next starts at the
            // first entry.
            _parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
        }

        public void WrapForEncode(ContractsDefinitionsMessage parentMessage, DirectBuffer buffer, int count)
        {
            // The uint cast turns a negative count into a huge value so it fails too; e.g. -1
            // becomes 4294967295. Valid counts are 0 to 65534.
            if ((uint)count > 65534)
            {
                throw new ArgumentOutOfRangeException("count", count, $"count outside of allowed range [E110]");
            }

            _parentMessage = parentMessage;
            _buffer = buffer;
            _dimensions.Wrap(buffer, parentMessage.Limit, _actingVersion);
            _dimensions.BlockLength = (ushort)SbeBlockLength;
            _dimensions.NumInGroup = (ushort)count;
            _index = -1;
            _count = count;
            _blockLength = SbeBlockLength;
            // Limit now points at the first entry slot; entries are laid out by later Next calls.
            parentMessage.Limit = parentMessage.Limit + SbeHeaderSize;
        }

        public int ActingBlockLength => _blockLength;

        public int Count => _count;

        public bool HasNext => _index + 1 < _count;

        /// <summary>
        /// Each call places the entry at the current Limit and moves Limit one block further; e.g.
        /// with Limit 12 after the header, the first entry is at 12 and Limit becomes 157, the
        /// second at 157 and Limit 302.
        /// </summary>
        public ItemsGroup Next()
        {
            if (_index + 1 >= _count)
            {
                throw new System.InvalidOperationException();
            }

            _offset = _parentMessage.Limit;
            _parentMessage.Limit = _offset + _blockLength;
            ++_index;

            return this;
        }

        /// <summary>
        /// Yields the same repositioned instance each time, so a yielded item is only valid until
        /// the next step.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            while (HasNext)
            {
                yield return Next();
            }
        }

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
        /// Code occupies entry bytes 8 to 23, one byte per character.
        /// </summary>
        public byte GetCode(int index)
        {
            if (index < 0 || index >= 16)
            {
                throw new System.IndexOutOfRangeException("index out of range: index=" + index);
            }

            return _buffer.CharGet(_offset + 8 + (index * 1));
        }

        public void SetCode(int index, byte value)
        {
            if (index < 0 || index >= 16)
            {
                throw new System.IndexOutOfRangeException("index out of range: index=" + index);
            }

            _buffer.CharPut(_offset + 8 + (index * 1), value);
        }

        /// <summary>
        /// Always copies all 16 bytes, so dst needs 16 bytes free from dstOffset; e.g. a 20-byte
        /// dst allows dstOffset 0 to 4.
        /// </summary>
        public int GetCode(byte[] dst, int dstOffset)
        {
            const int length = 16;
            if (dstOffset < 0 || dstOffset > (dst.Length - length))
            {
                throw new System.IndexOutOfRangeException("dstOffset out of range for copy: offset=" + dstOffset);
            }

            _buffer.GetBytes(_offset + 8, dst, dstOffset, length);
            return length;
        }

        /// <summary>
        /// Copies src.Length minus srcOffset bytes to the start of the field and leaves the
        /// remaining field bytes as they were; e.g. a 5-byte src with srcOffset 2 writes 3 bytes.
        /// The whole array, not the copied part, must fit in 16 bytes.
        /// </summary>
        public void SetCode(byte[] src, int srcOffset = 0)
        {
            if (srcOffset < 0 || srcOffset > src.Length)
            {
                throw new System.IndexOutOfRangeException("srcOffset out of range for copy: offset=" + srcOffset);
            }

            const int length = 16;
            if (src.Length > length)
            {
                throw new ArgumentOutOfRangeException($"Copy will go out of range: length={src.Length}");
            }

            _buffer.SetBytes(_offset + 8, src, srcOffset, src.Length - srcOffset);
        }

        /// <summary>
        /// Exchange occupies entry bytes 24 to 39.
        /// </summary>
        public byte GetExchange(int index)
        {
            if (index < 0 || index >= 16)
            {
                throw new System.IndexOutOfRangeException("index out of range: index=" + index);
            }

            return _buffer.CharGet(_offset + 24 + (index * 1));
        }

        public void SetExchange(int index, byte value)
        {
            if (index < 0 || index >= 16)
            {
                throw new System.IndexOutOfRangeException("index out of range: index=" + index);
            }

            _buffer.CharPut(_offset + 24 + (index * 1), value);
        }

        /// <summary>
        /// Same copy rule as GetCode: all 16 bytes are copied, so dst must have room for them.
        /// </summary>
        public int GetExchange(byte[] dst, int dstOffset)
        {
            const int length = 16;
            if (dstOffset < 0 || dstOffset > (dst.Length - length))
            {
                throw new System.IndexOutOfRangeException("dstOffset out of range for copy: offset=" + dstOffset);
            }

            _buffer.GetBytes(_offset + 24, dst, dstOffset, length);
            return length;
        }

        /// <summary>
        /// Same partial-copy rule as SetCode, at field offset 24.
        /// </summary>
        public void SetExchange(byte[] src, int srcOffset = 0)
        {
            if (srcOffset < 0 || srcOffset > src.Length)
            {
                throw new System.IndexOutOfRangeException("srcOffset out of range for copy: offset=" + srcOffset);
            }

            const int length = 16;
            if (src.Length > length)
            {
                throw new ArgumentOutOfRangeException($"Copy will go out of range: length={src.Length}");
            }

            _buffer.SetBytes(_offset + 24, src, srcOffset, src.Length - srcOffset);
        }

        /// <summary>
        /// Name occupies entry bytes 40 to 103, the longest field.
        /// </summary>
        public byte GetName(int index)
        {
            if (index < 0 || index >= NameLength)
            {
                throw new System.IndexOutOfRangeException("index out of range: index=" + index);
            }

            return _buffer.CharGet(_offset + 40 + (index * 1));
        }

        public void SetName(int index, byte value)
        {
            if (index < 0 || index >= NameLength)
            {
                throw new System.IndexOutOfRangeException("index out of range: index=" + index);
            }

            _buffer.CharPut(_offset + 40 + (index * 1), value);
        }

        public int GetName(byte[] dst, int dstOffset)
        {
            const int length = NameLength;
            if (dstOffset < 0 || dstOffset > (dst.Length - length))
            {
                throw new System.IndexOutOfRangeException("dstOffset out of range for copy: offset=" + dstOffset);
            }

            _buffer.GetBytes(_offset + 40, dst, dstOffset, length);
            return length;
        }

        /// <summary>
        /// Copies src.Length minus srcOffset bytes; src may be at most 64 bytes long.
        /// </summary>
        public void SetName(byte[] src, int srcOffset = 0)
        {
            if (srcOffset < 0 || srcOffset > src.Length)
            {
                throw new System.IndexOutOfRangeException("srcOffset out of range for copy: offset=" + srcOffset);
            }

            const int length = NameLength;
            if (src.Length > length)
            {
                throw new ArgumentOutOfRangeException($"Copy will go out of range: length={src.Length}");
            }

            _buffer.SetBytes(_offset + 40, src, srcOffset, src.Length - srcOffset);
        }

        /// <summary>
        /// Stored as one signed byte at offset 104 and cast straight to the enum, so unknown values
        /// come back as unnamed enum values.
        /// </summary>
        public SbeInstrumentTypes Type
        {
            get
            {
                return (SbeInstrumentTypes)_buffer.Int8Get(_offset + 104);
            }

            set
            {
                _buffer.Int8Put(_offset + 104, (sbyte)value);
            }
        }

        /// <summary>
        /// Fields are packed without padding, so this double starts at the odd offset 105.
        /// </summary>
        public double TickSize
        {
            get
            {
                return _buffer.DoubleGetLittleEndian(_offset + 105);
            }

            set
            {
                _buffer.DoublePutLittleEndian(_offset + 105, value);
            }
        }

        public double TickCost
        {
            get
            {
                return _buffer.DoubleGetLittleEndian(_offset + 113);
            }

            set
            {
                _buffer.DoublePutLittleEndian(_offset + 113, value);
            }
        }

        public double MinLot
        {
            get
            {
                return _buffer.DoubleGetLittleEndian(_offset + 121);
            }

            set
            {
                _buffer.DoublePutLittleEndian(_offset + 121, value);
            }
        }

        public double LotSize
        {
            get
            {
                return _buffer.DoubleGetLittleEndian(_offset + 129);
            }

            set
            {
                _buffer.DoublePutLittleEndian(_offset + 129, value);
            }
        }

        /// <summary>
        /// Occupies bytes 137 to 144, ending exactly at the 145-byte block length.
        /// </summary>
        public ulong Expiration
        {
            get
            {
                return _buffer.Uint64GetLittleEndian(_offset + 137);
            }

            set
            {
                _buffer.Uint64PutLittleEndian(_offset + 137, value);
            }
        }
    }
}
