/*
 * Views the 10-byte header that precedes a message body as five little-endian ushorts at offsets
 * 0, 2, 4, 6 and 8 of the wrapped buffer. Wrap only records the buffer and offset, and each
 * property then goes straight to the buffer, so one instance can be rewrapped for every message.
 */
using System;
using BRARIVIA.Core.Sbe.Protocol;

namespace BRARIVIA.Core.Sbe.Messages;

public sealed class MessageHeader
{
    public const int Message_Size = 10;

    /// <summary>
    /// For every header field 65535 is the null value, so the usable range stops at 65534.
    /// </summary>
    public const ushort BlockLengthNullValue = (ushort)65535;
    public const ushort BlockLengthMinValue = (ushort)0;
    public const ushort BlockLengthMaxValue = (ushort)65534;

    public const ushort TemplateIdNullValue = (ushort)65535;
    public const ushort TemplateIdMinValue = (ushort)0;
    public const ushort TemplateIdMaxValue = (ushort)65534;

    public const ushort SchemaIdNullValue = (ushort)65535;
    public const ushort SchemaIdMinValue = (ushort)0;
    public const ushort SchemaIdMaxValue = (ushort)65534;

    public const ushort VersionNullValue = (ushort)65535;
    public const ushort VersionMinValue = (ushort)0;
    public const ushort VersionMaxValue = (ushort)65534;

    public const ushort TotalLengthNullValue = (ushort)65535;
    public const ushort TotalLengthMinValue = (ushort)0;
    public const ushort TotalLengthMaxValue = (ushort)65534;

    private DirectBuffer _buffer;
    private int _offset;
    private int _actingVersion;

    /// <summary>
    /// Wrap checks no bounds against the buffer.
    /// </summary>
    public void Wrap(DirectBuffer buffer, int offset, int actingVersion)
    {
        _offset = offset;
        _actingVersion = actingVersion;
        _buffer = buffer;
    }

    /// <summary>
    /// Always 10, whatever was wrapped; a body written right after the header starts at offset +
    /// 10.
    /// </summary>
    public int Size => Message_Size;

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

    public ushort TotalLength
    {
        get => _buffer.Uint16GetLittleEndian(_offset + 8);
        set => _buffer.Uint16PutLittleEndian(_offset + 8, value);
    }
}
