/*
 * Header before an SBE message; Wrap binds it to a buffer at an offset before TemplateId is read
 * or set.
 */
namespace BRARIVIA.Core.Sbe;

public interface ISbeMessageHeader
{
    int Size { get; }

    byte TemplateId { get; set; }

    void Wrap(DirectBuffer buffer, int offset);
}
