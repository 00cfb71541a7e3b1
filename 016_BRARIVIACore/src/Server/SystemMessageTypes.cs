namespace BRARIVIA.Core.Server;

/// <summary>
/// Values are implicit: Info is 0.
/// </summary>
public enum SystemMessageTypes
{
    Info,
    Warning,
    InfoModal,
    // A change of the account's state, which the platform does not show.
    ChangeAccountState
}
