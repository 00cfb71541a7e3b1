/// <summary>
/// Sent through the messenger, at most once a minute, to ask open charts to report the rendering
/// errors they collected; it carries nothing.
/// </summary>
internal sealed class ErrorContext
{
}
