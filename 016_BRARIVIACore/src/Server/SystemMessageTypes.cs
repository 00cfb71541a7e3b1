namespace BRARIVIA.Core.Server;

/// <summary>
/// Values are implicit: Info is 0.
/// </summary>
public enum SystemMessageTypes
{
    Info,
    Warning,
    InfoModal
}
