/*
 * The kinds of value a schema field can hold; Byte is 0 and the default.
 */
namespace BRARIVIA.Plaza2.Schemas
{
    public enum FieldType
    {
        Byte,
        Short,
        Int,
        Long,
        DateTime,
        Decimal,
        String,
    }
}
