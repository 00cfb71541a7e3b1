/*
 * Metadata attribute names: epoch, time unit and semantic type.
 */
namespace BRARIVIA.Sbe.IR.Generated
{
    public enum MetaAttribute
    {
        Epoch,
        TimeUnit,
        SemanticType
    }
}
