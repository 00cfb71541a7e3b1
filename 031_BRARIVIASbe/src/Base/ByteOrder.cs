/*
 * Names the two byte orders, little-endian and big-endian.
 */
namespace BRARIVIA.Sbe.Base
{
    public enum ByteOrder
    {
        LittleEndian,
        BigEndian
    }
}
