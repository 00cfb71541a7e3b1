/*
 * Reads and writes one market-data update as a fixed 43-byte little-endian block inside a
 * DirectBuffer, with no variable-length data after it. A wrap method must run first to set the
 * buffer, the body's start offset and the limit; the sized constructor does this for encoding.
 * Every property then reads or writes the buffer directly at _offset plus a fixed position, so
 * field values live only in the buffer.
 */
using System;
using BRARIVIA.Core.Sbe.Protocol;

namespace BRARIVIA.Core.Sbe.Messages;

public sealed class MarketDataUpdateSingleMessage : ISbeMessage
{
    public const ushort Block_Length = (ushort)43;
    public const ushort Template_Id = (ushort)32;
    public const ushort Schema_Id = (ushort)1;
    public const ushort Schema_Version = (ushort)5;
    public const string Semantic_Type = "";

    private readonly MarketDataUpdateSingleMessage _parentMessage;
    private DirectBuffer _buffer;
    private int _offset;
    private int _limit;
    private int _actingBlockLength;
    private int _actingVersion;

    /// <summary>
    /// Each field's null value is the sentinel just outside its Min..Max range: long.MinValue for
    /// the signed ids, ulong.MaxValue for Time, 255 for Ecn and NaN for Price and Volume.
    /// </summary>
    public const long ContractIdNullValue = -9223372036854775808L;
    public const long ContractIdMinValue = -9223372036854775807L;
    public const long ContractIdMaxValue = 9223372036854775807L;

    public const ulong TimeNullValue = 18446744073709551615UL;
    public const ulong TimeMinValue = 0UL;
    public const ulong TimeMaxValue = 18446744073709551614UL;

    public const double PriceNullValue = double.NaN;
    public const double PriceMinValue = 5E-324;
    public const double PriceMaxValue = 1.7976931348623157E+308;

    public const double VolumeNullValue = double.NaN;
    public const double VolumeMinValue = 5E-324;
    public const double VolumeMaxValue = 1.7976931348623157E+308;

    public const long TradeIdNullValue = -9223372036854775808L;
    public const long TradeIdMinValue = -9223372036854775807L;
    public const long TradeIdMaxValue = 9223372036854775807L;

    public const byte EcnNullValue = (byte)255;
    public const byte EcnMinValue = (byte)0;
    public const byte EcnMaxValue = (byte)254;


    public MarketDataUpdateSingleMessage()
    {
        _parentMessage = this;
    }

    /// <summary>
    /// Allocates headerSize + 43 bytes and puts the body after the header; with the 10-byte
    /// MessageHeader the buffer is 53 bytes and the body spans bytes 10 to 52.
    /// </summary>
    public MarketDataUpdateSingleMessage(int headerSize)
        : this()
    {
        WrapForEncode(new DirectBuffer(headerSize + 43), headerSize);
    }

    public ushort BlockLength => Block_Length;
    public ushort TemplateId => Template_Id;
    public ushort SchemaId => Schema_Id;
    public ushort SchemaVersion => Schema_Version;
    public string SemanticType => Semantic_Type;
    public DirectBuffer DirectBuffer => _buffer;
    public int Offset => _offset;


    public void WrapForEncode(DirectBuffer buffer, int offset)
    {
        _buffer = buffer;
        _offset = offset;
        _actingBlockLength = 43;
        _actingVersion = 5;

        Limit = offset + _actingBlockLength;
    }

    /// <summary>
    /// Takes block length and version from the received header, so Limit lands at the body's true
    /// end even when its length differs: offset 10 with acting length 50 gives Limit 60, not 53.
    /// </summary>
    public void WrapForDecode(
        DirectBuffer buffer, int offset, int actingBlockLength, int actingVersion)
    {
        _buffer = buffer;
        _offset = offset;
        _actingBlockLength = actingBlockLength;
        _actingVersion = actingVersion;

        Limit = offset + _actingBlockLength;
    }


    public int Size => _limit - _offset;

    /// <summary>
    /// End of what has been encoded or decoded so far; the setter passes each new value to
    /// CheckLimit before storing it.
    /// </summary>
    public int Limit
    {
        get => _limit;
        set
        {
            _buffer.CheckLimit(value);
            _limit = value;
        }
    }


    public long ContractId
    {
        get => _buffer.Int64GetLittleEndian(_offset + 0);
        set => _buffer.Int64PutLittleEndian(_offset + 0, value);
    }


    public ulong Time
    {
        get => _buffer.Uint64GetLittleEndian(_offset + 8);
        set => _buffer.Uint64PutLittleEndian(_offset + 8, value);
    }

    public double Price
    {
        get => _buffer.DoubleGetLittleEndian(_offset + 16);
        set => _buffer.DoublePutLittleEndian(_offset + 16, value);
    }

    public double Volume
    {
        get => _buffer.DoubleGetLittleEndian(_offset + 24);
        set => _buffer.DoublePutLittleEndian(_offset + 24, value);
    }

    /// <summary>
    /// Stored as one byte; the cast to the enum does not check that the byte names a defined
    /// member.
    /// </summary>
    public SbeMarketDataTypes Type
    {
        get => (SbeMarketDataTypes)_buffer.Uint8Get(_offset + 32);
        set => _buffer.Uint8Put(_offset + 32, (byte)value);
    }


    /// <summary>
    /// TradeId starts at byte 33, right after the one-byte Type, so it is not 8-byte aligned; Side
    /// at 41 and Ecn at 42 end the block at 43, matching Block_Length.
    /// </summary>
    public long TradeId
    {
        get => _buffer.Int64GetLittleEndian(_offset + 33);
        set => _buffer.Int64PutLittleEndian(_offset + 33, value);
    }

    public SbeSides Side
    {
        get => (SbeSides)_buffer.Uint8Get(_offset + 41);
        set => _buffer.Uint8Put(_offset + 41, (byte)value);
    }

    public byte Ecn
    {
        get => _buffer.Uint8Get(_offset + 42);
        set => _buffer.Uint8Put(_offset + 42, value);
    }
}
