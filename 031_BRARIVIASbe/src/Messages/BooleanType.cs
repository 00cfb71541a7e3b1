/*
 * Byte-coded boolean with a separate null value of 255.
 */
namespace BRARIVIA.Sbe.Messages
{
    public enum BooleanType : byte
    {
        FALSE = 0,
        TRUE = 1,
        NULL_VALUE = 255
    }
}
