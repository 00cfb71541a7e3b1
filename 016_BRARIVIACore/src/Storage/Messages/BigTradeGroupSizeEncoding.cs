/*
 * Reads and writes a four-byte group header inside a DirectBuffer: a little-endian 16-bit block
 * length at the wrapped offset and a 16-bit entry count two bytes after it. Wrap must be called
 * first to set the buffer and offset, and the same instance can be re-pointed at another header.
 */
namespace BRARIVIA.Core.Storage.Messages;

using BRARIVIA.Core.Sbe;

#pragma warning disable CS0675

/// <summary>
/// Group header size for subgroups
/// </summary>
public sealed class BigTradeGroupSizeEncoding
{
    public const int Message_Size = 4;
    private DirectBuffer buffer;
    private int offset;
    private int actingVersion;

    /// <summary>
    /// 65535 marks an absent value, which is why the largest usable value is 65534.
    /// </summary>
    public const ushort BlockLengthNullValue = 65535;
    
    public const ushort BlockLengthMinValue = 0;
        
    public const ushort BlockLengthMaxValue = 65534;
        
    public const ushort NumInGroupNullValue = 65535;
    
    public const ushort NumInGroupMinValue = 0;
        
    public const ushort NumInGroupMaxValue = 65534;
        
    public void Wrap(
        DirectBuffer buffer,
        int offset,
        int actingVersion)
    {
        this.offset = offset;
        this.actingVersion = actingVersion;
        this.buffer = buffer;
    }
    
    public int Size => Message_Size;

    public ushort BlockLength
    {
        // Offsets are relative to the wrapped offset, so no data is copied into this object.
        get => buffer.Uint16GetLittleEndian(offset + 0);
        set => buffer.Uint16PutLittleEndian(offset + 0, value);
    }

    public ushort NumInGroup
    {
        get => buffer.Uint16GetLittleEndian(offset + 2);
        set => buffer.Uint16PutLittleEndian(offset + 2, value);
    }
}
