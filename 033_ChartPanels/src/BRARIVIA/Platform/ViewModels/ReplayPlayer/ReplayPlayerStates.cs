/*
 * Replay player states; Stopped is 0 and is therefore the default value.
 */
namespace BRARIVIA.Platform.ViewModels.ReplayPlayer
{
    public enum ReplayPlayerStates
    {
        Stopped,
        LoadingModules,
        LoadingHistory,
        Play,
        Pause,
        Pausing,
        Starting,
    }
}
