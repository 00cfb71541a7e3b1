/*
 * Reads and writes one fixed 25-byte coin trade record in place inside a DirectBuffer. A caller
 * must first wrap a buffer at an offset before using any field property. WrapForEncode uses this
 * schema's own block length, while WrapForDecode takes the block length and version from an
 * incoming header. Each field sits at a fixed little-endian offset from _offset: Time at 0, Type
 * at 8, Price at 9 and Volume at 17, ending at 25.
 */
using System;
using BRARIVIA.Core.Sbe;
namespace BRARIVIA.Core.Storage.Messages
{
public sealed class CoinTradeMessage : ISbeMessage
{
    public const ushort Block_Length = (ushort)25;
    public const ushort Template_Id = (ushort)103;
    public const ushort Schema_Id = (ushort)1;
    public const ushort Schema_Version = (ushort)1;
    public const string Semantic_Type = "";

    private readonly CoinTradeMessage _parentMessage;
    private DirectBuffer _buffer;
    private int _offset;
    private int _limit;
    private int _actingBlockLength;
    private int _actingVersion;

    public CoinTradeMessage()
    {
        _parentMessage = this;
    }

    public CoinTradeMessage(int headerSize) : this()
    {
        // Allocates room for a header plus the block and wraps just after the header, so
        // headerSize 8 gives a 33-byte buffer with Time starting at byte 8.
        WrapForEncode(new DirectBuffer(headerSize + 25), headerSize);
    }

    public ushort BlockLength
    {
        get { return (ushort)25; }
    }

    public ushort TemplateId
    {
        get { return (ushort)103; }
    }

    public ushort SchemaId
    {
        get { return (ushort)1; }
    }

    public ushort SchemaVersion
    {
        get { return (ushort)1; }
    }

    public string SemanticType
    {
        get { return ""; }
    }

    public DirectBuffer DirectBuffer
    {
        get { return _buffer; }
    }

    public int Offset
    {
        get { return _offset; }
    }

    public void WrapForEncode(DirectBuffer buffer, int offset)
    {
        _buffer = buffer;
        _offset = offset;
        _actingBlockLength = BlockLength;
        _actingVersion = SchemaVersion;
        Limit = offset + _actingBlockLength;
    }

    public void WrapForDecode(DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
    {
        _buffer = buffer;
        _offset = offset;
        _actingBlockLength = actingBlockLength;
        _actingVersion = actingVersion;
        // Limit is set from the sender's block length, so a block longer than 25 is passed over
        // whole while fields are still read at their fixed offsets.
        Limit = offset + _actingBlockLength;
    }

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

        set
        {
            // The new limit is checked against the buffer before it is stored.
            _buffer.CheckLimit(value);
            _limit = value;
        }
    }
    public const long TimeNullValue = -9223372036854775808L;
    public const long TimeMinValue = -9223372036854775807L;
    public const long TimeMaxValue  = 9223372036854775807L;

    public long Time
    {
        get
        {
            return _buffer.Int64GetLittleEndian(_offset);
        }
        set
        {
            _buffer.Int64PutLittleEndian(_offset, value);
        }
    }
    public TradeTypes Type
    {
        get
        {
            // The single byte is cast straight to TradeTypes, so a byte with no matching member
            // still comes back as that raw value.
            return (TradeTypes)_buffer.Uint8Get(_offset + 8);
        }
        set
        {
            _buffer.Uint8Put(_offset + 8, (byte)value);
        }
    }
    /// <summary>
    /// The all-ones value is reserved to mean no price, so the largest real price is one less.
    /// </summary>
    public const ulong PriceNullValue = (ulong)18446744073709551615UL;
    public const ulong PriceMinValue = (ulong)0x0UL;
    public const ulong PriceMaxValue  = (ulong)18446744073709551614UL;

    public ulong Price
    {
        get
        {
            return _buffer.Uint64GetLittleEndian(_offset + 9);
        }
        set
        {
            _buffer.Uint64PutLittleEndian(_offset + 9, value);
        }
    }
    public const ulong VolumeNullValue = (ulong)18446744073709551615UL;
    public const ulong VolumeMinValue = (ulong)0x0UL;
    public const ulong VolumeMaxValue  = (ulong)18446744073709551614UL;

    public ulong Volume
    {
        get
        {
            return _buffer.Uint64GetLittleEndian(_offset + 17);
        }
        set
        {
            _buffer.Uint64PutLittleEndian(_offset + 17, value);
        }
    }
}
}
