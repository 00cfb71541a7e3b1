/*
 * Byte order choice for SBE encoding: little- or big-endian.
 */
namespace BRARIVIA.Core.Sbe;

public enum ByteOrder
{
    LittleEndian,
    BigEndian
}
