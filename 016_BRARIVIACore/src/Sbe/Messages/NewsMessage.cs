/*
 * Reads and writes a news message: a 17-byte fixed block (Id, Type, Time) followed by three
 * variable-length UTF-8 fields, Source, Title and Text, each stored as a one-byte length and then
 * its bytes. After a wrap call sets Limit to the end of the fixed block, each get or set of a
 * variable field starts at the current Limit and moves it past that field. The fields must
 * therefore be handled in the order Source, Title, Text, and each only once per wrap.
 */
using System;
using BRARIVIA.Core.Sbe.Protocol;

namespace BRARIVIA.Core.Sbe.Messages;

public sealed class NewsMessage : ISbeMessage
{
    public const ushort Block_Length = (ushort)17;
    public const ushort Template_Id = (ushort)4;
    public const ushort Schema_Id = (ushort)1;
    public const ushort Schema_Version = (ushort)5;
    public const string Semantic_Type = "";

    /// <summary>
    /// Refers to this instance; the variable-field accessors read and advance Limit through it,
    /// making it the shared cursor between consecutive calls.
    /// </summary>
    private readonly NewsMessage _parentMessage;
    private DirectBuffer _buffer;
    private int _offset;
    private int _limit;
    private int _actingBlockLength;
    private int _actingVersion;

    public const ulong IdNullValue = 18446744073709551615UL;
    public const ulong IdMinValue = 0UL;
    public const ulong IdMaxValue = 18446744073709551614UL;

    public const byte TypeNullValue = (byte)255;
    public const byte TypeMinValue = (byte)0;
    public const byte TypeMaxValue = (byte)254;

    public const ulong TimeNullValue = 18446744073709551615UL;
    public const ulong TimeMinValue = 0UL;
    public const ulong TimeMaxValue = 18446744073709551614UL;


    public const string SourceCharacterEncoding = "UTF-8";
    public const int SourceHeaderSize = 1;

    public const string TitleCharacterEncoding = "UTF-8";
    public const int TitleHeaderSize = 1;

    public const string TextCharacterEncoding = "UTF-8";
    public const int TextHeaderSize = 1;


    public NewsMessage()
    {
        _parentMessage = this;
    }

    /// <summary>
    /// Allocates headerSize + 17 bytes, room for the header and the fixed block only.
    /// </summary>
    public NewsMessage(int headerSize)
        : this()
    {
        WrapForEncode(new DirectBuffer(headerSize + 17), headerSize);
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
        _actingBlockLength = 17;
        _actingVersion = 5;

        Limit = offset + _actingBlockLength;
    }

    /// <summary>
    /// Limit starts at offset + actingBlockLength, so Source is still found at the right place when
    /// a received fixed block has another length.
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

    /// <summary>
    /// Time follows the one-byte Type at byte 9, so it spans bytes 9 to 16 and is not 8-byte
    /// aligned.
    /// </summary>
    public ulong Time
    {
        get => _buffer.Uint64GetLittleEndian(_offset + 9);
        set => _buffer.Uint64PutLittleEndian(_offset + 9, value);
    }


    /// <summary>
    /// Copies at most length bytes but advances Limit by the full stored length, so a short
    /// destination truncates the value while Title is still found after it; for example, Limit 27,
    /// stored length 20 and length 8 copy 8 bytes from 28 and move Limit to 48.
    /// </summary>
    public int GetSource(byte[] dst, int dstOffset, int length)
    {
        int sizeOfLengthField = 1;
        int limit = _parentMessage.Limit;
        // Passes the prefix position to CheckLimit before reading the length byte from it.
        _buffer.CheckLimit(limit + sizeOfLengthField);
        int dataLength = _buffer.Uint8Get(limit);
        int bytesCopied = Math.Min(length, dataLength);
        // Limit is set before the copy, so CheckLimit sees the field's end before any bytes are
        // read.
        _parentMessage.Limit = limit + sizeOfLengthField + dataLength;
        _buffer.GetBytes(limit + sizeOfLengthField, dst, dstOffset, bytesCopied);

        return bytesCopied;
    }

    public int SetSource(byte[] src, int srcOffset, int length)
    {
        if (length > byte.MaxValue)
            throw new ArgumentOutOfRangeException(nameof(length), "Source length exceeds " + byte.MaxValue);
        int sizeOfLengthField = 1;
        int limit = _parentMessage.Limit;
        // Limit moves to the field's end first, so CheckLimit sees the whole field before the
        // prefix or bytes are written; for example, Limit 27 and 3 bytes put the prefix at 27,
        // data at 28 to 30 and the next field at 31.
        _parentMessage.Limit = limit + sizeOfLengthField + length;
        // The prefix holds a single byte, so values up to 255 bytes fit; a longer length is
        // refused above.
        _buffer.Uint8Put(limit, (byte)length);
        _buffer.SetBytes(limit + sizeOfLengthField, src, srcOffset, length);

        return length;
    }

    public int SetSource(byte[] src) => SetSource(src, 0, src.Length);

    /// <summary>
    /// Same layout and truncation rule as GetSource, starting where Source ended.
    /// </summary>
    public int GetTitle(byte[] dst, int dstOffset, int length)
    {
        int sizeOfLengthField = 1;
        int limit = _parentMessage.Limit;
        _buffer.CheckLimit(limit + sizeOfLengthField);
        int dataLength = _buffer.Uint8Get(limit);
        int bytesCopied = Math.Min(length, dataLength);
        _parentMessage.Limit = limit + sizeOfLengthField + dataLength;
        _buffer.GetBytes(limit + sizeOfLengthField, dst, dstOffset, bytesCopied);

        return bytesCopied;
    }

    /// <summary>
    /// Call after SetSource, since the Title prefix is written at whatever Limit that call left.
    /// </summary>
    public int SetTitle(byte[] src, int srcOffset, int length)
    {
        if (length > byte.MaxValue)
            throw new ArgumentOutOfRangeException(nameof(length), "Title length exceeds " + byte.MaxValue);
        int sizeOfLengthField = 1;
        int limit = _parentMessage.Limit;
        _parentMessage.Limit = limit + sizeOfLengthField + length;
        _buffer.Uint8Put(limit, (byte)length);
        _buffer.SetBytes(limit + sizeOfLengthField, src, srcOffset, length);

        return length;
    }

    public int SetTitle(byte[] src) => SetTitle(src, 0, src.Length);

    public int GetText(byte[] dst, int dstOffset, int length)
    {
        int sizeOfLengthField = 1;
        int limit = _parentMessage.Limit;
        _buffer.CheckLimit(limit + sizeOfLengthField);
        int dataLength = _buffer.Uint8Get(limit);
        int bytesCopied = Math.Min(length, dataLength);
        _parentMessage.Limit = limit + sizeOfLengthField + dataLength;
        _buffer.GetBytes(limit + sizeOfLengthField, dst, dstOffset, bytesCopied);

        return bytesCopied;
    }

    /// <summary>
    /// Text comes last, so its end becomes the message's final Limit and Size counts the whole
    /// encoded body.
    /// </summary>
    public int SetText(byte[] src, int srcOffset, int length)
    {
        if (length > byte.MaxValue)
            throw new ArgumentOutOfRangeException(nameof(length), "Text length exceeds " + byte.MaxValue);
        int sizeOfLengthField = 1;
        int limit = _parentMessage.Limit;
        _parentMessage.Limit = limit + sizeOfLengthField + length;
        _buffer.Uint8Put(limit, (byte)length);
        _buffer.SetBytes(limit + sizeOfLengthField, src, srcOffset, length);

        return length;
    }

    public int SetText(byte[] src) => SetText(src, 0, src.Length);
}
