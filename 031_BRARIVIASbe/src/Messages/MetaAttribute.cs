/*
 * Metadata attribute names: epoch, time unit and semantic type.
 */
namespace BRARIVIA.Sbe.Messages
{
    public enum MetaAttribute
    {
        Epoch,
        TimeUnit,
        SemanticType
    }
}
