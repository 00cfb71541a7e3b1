/*
 * The states a session can take; Assigned is 0 and the default value.
 */
namespace BRARIVIA.Plaza2.Schemas.FORTS
{
    public enum SessionState
    {
        Assigned,
        Active,
        Paused,
        ForceStopped,
        Ended
    }
}
