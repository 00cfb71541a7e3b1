/*
 * A view of an SBE message: its header fields, its encoded Size and the DirectBuffer it is bound
 * to. WrapForEncode binds it to a buffer at an offset for writing.
 */
namespace BRARIVIA.Core.Sbe;

public interface ISbeMessage
{
    ushort BlockLength { get; }

    ushort TemplateId { get; }

    ushort SchemaId { get; }

    ushort SchemaVersion { get; }

    string SemanticType { get; }

    int Size { get; }

    DirectBuffer DirectBuffer { get; }

    void WrapForEncode(DirectBuffer buffer, int offset);
}
