namespace BRARIVIA.Sbe;

/// <summary>
/// The header every message starts with, as the connector fills it in: its length, the schema's id and version
/// (the ones SbeSession writes and checks, and the codecs' own).
/// </summary>
public static partial class SbeHelper
{
    public const int HEADER_LENGTH = Messages.MessageHeader.Size;

    public const ushort SCHEMAL_ID = 1;

    public const ushort VERSION = 6;
}
