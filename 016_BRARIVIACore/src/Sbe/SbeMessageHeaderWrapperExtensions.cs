namespace BRARIVIA.Core.Sbe;

public static class SbeMessageHeaderWrapperExtensions
{
    /// <summary>
    /// Writes the message's header at the start of the message's own buffer, where the messages
    /// built with room for the header in front of their body expect it.
    /// </summary>
    public static ISbeMessageHeader Encode(this ISbeMessageHeaderWrapper headerWrapper, ISbeMessage msg) => headerWrapper.Encode(msg, 0);
}
