/*
 * Primitive SBE field types: char, signed and unsigned integers of 8–64 bits, float and double.
 */
namespace BRARIVIA.Core.Sbe;

public enum SbePrimitiveType
{
    Char,
    Int8,
    Int16,
    Int32,
    Int64,
    UInt8,
    UInt16,
    UInt32,
    UInt64,
    Float,
    Double
}
