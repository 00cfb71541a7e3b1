/*
 * User action reported on a system message; the values are fixed and not sequential.
 */
namespace BRARIVIA.Core.Server;

public enum SystemMessageStates
{
    Shown = 2,
    MarkedDontShowAgain = 3,
    LinkOpened = 5
}
