/// <summary>
/// Sent through the messenger by the SmartDOM's Center All command: every DOM view centres its price.
/// </summary>
internal sealed class CenterAllMessage
{
}
