/// <summary>
/// Carries two flags, returned by GetFirst and GetSecond in constructor order.
/// </summary>
internal sealed class FlagPairEventArgs(bool disableMouseMode, bool shouldSave) : System.EventArgs
{
    public bool GetFirst() => disableMouseMode;

    public bool GetSecond() => shouldSave;
}
