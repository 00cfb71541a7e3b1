// The ten-byte header before each message (SbeSession reads 10 bytes, then TotalLength more): the same header as
// 016's BRARIVIA.Core.Sbe.Messages.MessageHeader, over this part's DirectBuffer.
using BRARIVIA.Sbe.Base;

namespace BRARIVIA.Sbe.Messages;

/// <summary>
/// Five little-endian unsigned 16-bit values at offsets 0, 2, 4, 6 and 8 fill exactly Size bytes.
/// </summary>
public sealed class MessageHeader
{
    public const int Size = 10;

    private DirectBuffer _buffer;
    private int _offset;
    private int _actingVersion;

    /// <summary>
    /// Wrap only records where the header lies. It checks no limit, and every read or write goes
    /// through the properties below at offset + their position.
    /// </summary>
    public void Wrap(DirectBuffer buffer, int offset, int actingVersion)
    {
        _offset = offset;
        _actingVersion = actingVersion;
        _buffer = buffer;
    }

    /// <summary>
    /// BlockLength is the length of the fixed block of the message that follows.
    /// </summary>
    public ushort BlockLength
    {
        get => _buffer.Uint16GetLittleEndian(_offset + 0);
        set => _buffer.Uint16PutLittleEndian(_offset + 0, value);
    }

    public ushort TemplateId
    {
        get => _buffer.Uint16GetLittleEndian(_offset + 2);
        set => _buffer.Uint16PutLittleEndian(_offset + 2, value);
    }

    public ushort SchemaId
    {
        get => _buffer.Uint16GetLittleEndian(_offset + 4);
        set => _buffer.Uint16PutLittleEndian(_offset + 4, value);
    }

    public ushort Version
    {
        get => _buffer.Uint16GetLittleEndian(_offset + 6);
        set => _buffer.Uint16PutLittleEndian(_offset + 6, value);
    }

    /// <summary>
    /// TotalLength is an unsigned 16-bit value, so it can express at most 65535 bytes.
    /// </summary>
    public ushort TotalLength
    {
        get => _buffer.Uint16GetLittleEndian(_offset + 8);
        set => _buffer.Uint16PutLittleEndian(_offset + 8, value);
    }
}
