/*
 * Reads and writes one binary message in place in a DirectBuffer: a fixed 72-byte block of candle
 * fields, then a repeating group of 40-byte entries. A caller first wraps the codec at an offset,
 * either for encode (using this schema's block length and version) or for decode (using the block
 * length and version from a message header). Wrapping sets Limit to the end of the fixed block.
 * Fixed fields are read at constant offsets from the start. The group shares and advances that
 * Limit: wrapping it moves past a 6-byte size header, and each Next moves past one entry, so the
 * group must be handled after the fixed block.
 */
using System;
using System.Collections;
using BRARIVIA.Core.Sbe;

namespace BRARIVIA.Core.Storage.Messages;

/// <summary>
/// Flyweight codec holding no field values of its own; every property reads or writes the wrapped
/// buffer in little-endian order.
/// </summary>
public sealed class CoinOIVolumeCandleMessage_old : ISbeMessage
{
    /// <summary>
    /// Nine 8-byte fields laid end to end at offsets 0 through 64 give 9 × 8 = 72 bytes.
    /// </summary>
    public const ushort Block_Length = 72;
    public const ushort Template_Id = 128;
    public const ushort Schema_Id = 1;
    public const ushort Schema_Version = 1;
    public const string Semantic_Type = "";
    /// <summary>
    /// For the signed integer fields, the lowest long value marks "no value", so the valid range
    /// starts one above it; setters do not check these bounds.
    /// </summary>
    public const long OpenTimeNullValue = -9223372036854775808L;
    public const long OpenTimeMinValue = -9223372036854775807L;
    public const long OpenTimeMaxValue = 9223372036854775807L;
    public const long CloseTimeNullValue = -9223372036854775808L;
    public const long CloseTimeMinValue = -9223372036854775807L;
    public const long CloseTimeMaxValue = 9223372036854775807L;
    /// <summary>
    /// For the unsigned fields, the reverse holds: the largest ulong marks "no value" and the valid
    /// range stops one below it.
    /// </summary>
    public const ulong OpenPriceNullValue = 18446744073709551615;
    public const ulong OpenPriceMinValue = 0;
    public const ulong OpenPriceMaxValue = 18446744073709551614;
    public const ulong ClosePriceNullValue = 18446744073709551615;
    public const ulong ClosePriceMinValue = 0;
    public const ulong ClosePriceMaxValue = 18446744073709551614;
    public const long MinDeltaNullValue = -9223372036854775808L;
    public const long MinDeltaMinValue = -9223372036854775807L;
    public const long MinDeltaMaxValue = 9223372036854775807L;
    public const long MaxDeltaNullValue = -9223372036854775808L;
    public const long MaxDeltaMinValue = -9223372036854775807L;
    public const long MaxDeltaMaxValue = 9223372036854775807L;
    /// <summary>
    /// NaN marks an absent double, and these bounds are likewise not enforced by the setters.
    /// </summary>
    public const double OpenInterestNullValue = double.NaN;
    public const double OpenInterestMinValue = 5E-324;
    public const double OpenInterestMaxValue = 1.7976931348623157E+308;
    public const double MinOpenInterestNullValue = double.NaN;
    public const double MinOpenInterestMinValue = 5E-324;
    public const double MinOpenInterestMaxValue = 1.7976931348623157E+308;
    public const double MaxOpenInterestNullValue = double.NaN;
    public const double MaxOpenInterestMinValue = 5E-324;
    public const double MaxOpenInterestMaxValue = 1.7976931348623157E+308;
    public const long PriceInfosId = 10;
    /// <summary>
    /// One group flyweight is reused for every group access and rewrapped each time, so a returned
    /// group is only valid until the next wrap.
    /// </summary>
    private readonly PriceInfosGroup _priceInfos = new();
    /// <summary>
    /// Always this instance; it is handed to the group so the group can advance this message's
    /// Limit.
    /// </summary>
    private readonly CoinOIVolumeCandleMessage_old _parentMessage;
    private DirectBuffer _buffer;
    private int _offset;
    private int _limit;
    /// <summary>
    /// On decode this comes from the header and may differ from 72; it decides where the group
    /// begins.
    /// </summary>
    private int _actingBlockLength;
    private int _actingVersion;

    public CoinOIVolumeCandleMessage_old()
    {
        _parentMessage = this;
    }

    /// <summary>
    /// Allocates room for a header of headerSize bytes plus the fixed block, and places the block
    /// right after the header.
    /// </summary>
    public CoinOIVolumeCandleMessage_old(int headerSize)
        : this()
    {
        WrapForEncode(new DirectBuffer(headerSize + 72), headerSize);
    }

    public ushort BlockLength => 72;
    public ushort TemplateId => 128;
    public ushort SchemaId => 1;
    public ushort SchemaVersion => 1;
    public string SemanticType => "";

    public DirectBuffer DirectBuffer => _buffer;

    public int Offset => _offset;

    public void WrapForEncode(DirectBuffer buffer, int offset)
    {
        _buffer = buffer;
        _offset = offset;
        _actingBlockLength = BlockLength;
        _actingVersion = SchemaVersion;
        Limit = offset + _actingBlockLength;
    }

    /// <summary>
    /// Example: offset 8 with actingBlockLength 80 gives Limit 88, so a block written with extra
    /// trailing fields is skipped whole and the group is read from the right place.
    /// </summary>
    public void WrapForDecode(
      DirectBuffer buffer,
      int offset,
      int actingBlockLength,
      int actingVersion)
    {
        _buffer = buffer;
        _offset = offset;
        _actingBlockLength = actingBlockLength;
        _actingVersion = actingVersion;
        Limit = offset + _actingBlockLength;
    }

    /// <summary>
    /// Bytes consumed from _offset so far: 72 right after an encode wrap, and 72 + 6 + 40·n once n
    /// group entries have been passed by Next.
    /// </summary>
    public int Size => _limit - _offset;

    public int Limit
    {
        get => _limit;
        set
        {
            // The check runs before the store, so if it throws, _limit keeps its old value.
            _buffer.CheckLimit(value);
            _limit = value;
        }
    }

    /// <summary>
    /// Field offsets are fixed from _offset and do not depend on the acting block length, so decode
    /// reads the same positions that encode writes.
    /// </summary>
    public long OpenTime
    {
        get => _buffer.Int64GetLittleEndian(_offset + 0);
        set => _buffer.Int64PutLittleEndian(_offset + 0, value);
    }

    public long CloseTime
    {
        get => _buffer.Int64GetLittleEndian(_offset + 8);
        set => _buffer.Int64PutLittleEndian(_offset + 8, value);
    }

    public ulong OpenPrice
    {
        get => _buffer.Uint64GetLittleEndian(_offset + 16);
        set => _buffer.Uint64PutLittleEndian(_offset + 16, value);
    }

    public ulong ClosePrice
    {
        get => _buffer.Uint64GetLittleEndian(_offset + 24);
        set => _buffer.Uint64PutLittleEndian(_offset + 24, value);
    }

    public long MinDelta
    {
        get => _buffer.Int64GetLittleEndian(_offset + 32);
        set => _buffer.Int64PutLittleEndian(_offset + 32, value);
    }

    public long MaxDelta
    {
        get => _buffer.Int64GetLittleEndian(_offset + 40);
        set => _buffer.Int64PutLittleEndian(_offset + 40, value);
    }

    public double OpenInterest
    {
        get => _buffer.DoubleGetLittleEndian(_offset + 48);
        set => _buffer.DoublePutLittleEndian(_offset + 48, value);
    }

    public double MinOpenInterest
    {
        get => _buffer.DoubleGetLittleEndian(_offset + 56);
        set => _buffer.DoublePutLittleEndian(_offset + 56, value);
    }

    public double MaxOpenInterest
    {
        get => _buffer.DoubleGetLittleEndian(_offset + 64);
        set => _buffer.DoublePutLittleEndian(_offset + 64, value);
    }

    /// <summary>
    /// Each read rewraps the group at the current Limit and moves Limit on by 6. Read it once,
    /// after the fixed block, or the size header is taken from the wrong position.
    /// </summary>
    public PriceInfosGroup PriceInfos
    {
        get
        {
            _priceInfos.WrapForDecode(_parentMessage, _buffer, _actingVersion);
            return _priceInfos;
        }
    }

    /// <summary>
    /// Writes the size header with count at the current Limit. The caller then calls Next once per
    /// entry before setting that entry's fields.
    /// </summary>
    public PriceInfosGroup PriceInfosCount(int count)
    {
        _priceInfos.WrapForEncode(_parentMessage, _buffer, count);
        return _priceInfos;
    }

    /// <summary>
    /// Cursor over the group's entries: _offset points at the current entry, and the parent's Limit
    /// points just past it.
    /// </summary>
    public sealed class PriceInfosGroup
    {
        private CoinOIVolumeCandleMessage_old _parentMessage;
        private DirectBuffer _buffer;
        private int _blockLength;
        private int _actingVersion;
        private int _count;
        private int _index;
        private int _offset;
        public const int SbeBlockLength = 40;
        public const int SbeHeaderSize = 6;
        public const ulong PriceNullValue = 18446744073709551615;
        public const ulong PriceMinValue = 0;
        public const ulong PriceMaxValue = 18446744073709551614;
        public const ulong BidVolumeNullValue = 18446744073709551615;
        public const ulong BidVolumeMinValue = 0;
        public const ulong BidVolumeMaxValue = 18446744073709551614;
        public const ulong AskVolumeNullValue = 18446744073709551615;
        public const ulong AskVolumeMinValue = 0;
        public const ulong AskVolumeMaxValue = 18446744073709551614;
        public const ulong BetweenVolumeNullValue = 18446744073709551615;
        public const ulong BetweenVolumeMinValue = 0;
        public const ulong BetweenVolumeMaxValue = 18446744073709551614;
        public const int TicksNullValue = -2147483648;
        public const int TicksMinValue = -2147483647;
        public const int TicksMaxValue = 2147483647;
        public const int TimeNullValue = -2147483648;
        public const int TimeMinValue = -2147483647;
        public const int TimeMaxValue = 2147483647;
        private readonly PriceInfoGroupSizeEncoding _priceInfoGroupSizeEncodingClass = new PriceInfoGroupSizeEncoding();

        public void WrapForDecode(
          CoinOIVolumeCandleMessage_old parentMessage,
          DirectBuffer buffer,
          int actingVersion)
        {
            _parentMessage = parentMessage;
            _buffer = buffer;
            // The size header sits at the parent's Limit, which is right after the fixed block
            // when the group is read first.
            _priceInfoGroupSizeEncodingClass.Wrap(buffer, parentMessage.Limit, actingVersion);
            _blockLength = _priceInfoGroupSizeEncodingClass.BlockLength;
            _count = (int)_priceInfoGroupSizeEncodingClass.NumInGroup;
            _actingVersion = actingVersion;
            // Starting at -1 makes the first Next select entry 0.
            _index = -1;
            _parentMessage.Limit = parentMessage.Limit + 6;
        }

        public void WrapForEncode(CoinOIVolumeCandleMessage_old parentMessage, DirectBuffer buffer, int count)
        {
            // Casting to uint turns a negative count into a value above 4294967294, so negative
            // counts are rejected by the same test.
            if ((uint)count > 4294967294u)
                throw new ArgumentOutOfRangeException("count", count, "count outside allowed range [E110,E111]");
            _parentMessage = parentMessage;
            _buffer = buffer;
            _priceInfoGroupSizeEncodingClass.Wrap(buffer, parentMessage.Limit, _actingVersion);
            // On encode the header records the 40-byte entry size, which a decoder later uses to
            // step between entries.
            _priceInfoGroupSizeEncodingClass.BlockLength = SbeBlockLength;
            _priceInfoGroupSizeEncodingClass.NumInGroup = (uint)count;
            _index = -1;
            _count = count;
            _blockLength = SbeBlockLength;
            parentMessage.Limit = parentMessage.Limit + 6;
        }

        public int ActingBlockLength => _blockLength;

        public int Count => _count;

        /// <summary>
        /// Compares the next index with the count; a count of 0 gives false at once.
        /// </summary>
        public bool HasNext => _index + 1 < _count;

        /// <summary>
        /// Example: with the message at offset 0, Limit is 78 after the group wrap. The first Next
        /// puts the entry at 78 and moves Limit to 118; the second puts it at 118.
        /// </summary>
        public PriceInfosGroup Next()
        {
            if (_index + 1 >= _count)
                throw new InvalidOperationException();
            _offset = _parentMessage.Limit;
            // On decode _blockLength comes from the header, so entries written longer than 40
            // bytes are still stepped over whole.
            _parentMessage.Limit = _offset + _blockLength;
            ++_index;
            return this;
        }

        /// <summary>
        /// Yields this same instance, moved on to each entry in turn, so an earlier yielded value
        /// does not keep its position.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            while (HasNext)
                yield return Next();
        }

        /// <summary>
        /// Entry layout: four 8-byte unsigned fields at 0, 8, 16 and 24, then two 4-byte ints at 32
        /// and 36, for 40 bytes in all.
        /// </summary>
        public ulong Price
        {
            get
            {
                return _buffer.Uint64GetLittleEndian(_offset + 0);
            }
            set
            {
                _buffer.Uint64PutLittleEndian(_offset + 0, value);
            }
        }

        public ulong BidVolume
        {
            get
            {
                return _buffer.Uint64GetLittleEndian(_offset + 8);
            }
            set
            {
                _buffer.Uint64PutLittleEndian(_offset + 8, value);
            }
        }

        public ulong AskVolume
        {
            get
            {
                return _buffer.Uint64GetLittleEndian(_offset + 16);
            }
            set
            {
                _buffer.Uint64PutLittleEndian(_offset + 16, value);
            }
        }

        public ulong BetweenVolume
        {
            get
            {
                return _buffer.Uint64GetLittleEndian(_offset + 24);
            }
            set
            {
                _buffer.Uint64PutLittleEndian(_offset + 24, value);
            }
        }

        /// <summary>
        /// Ticks and Time are 4-byte signed values. They use the lowest int as their "no value"
        /// marker, like the long fields do with the lowest long.
        /// </summary>
        public int Ticks
        {
            get
            {
                return _buffer.Int32GetLittleEndian(_offset + 32);
            }
            set
            {
                _buffer.Int32PutLittleEndian(_offset + 32, value);
            }
        }

        public int Time
        {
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
