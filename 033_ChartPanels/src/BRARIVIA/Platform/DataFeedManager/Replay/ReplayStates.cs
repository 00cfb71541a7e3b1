/*
 * States a replay can be in: stopped, initializing, initialized, started or paused.
 */
namespace BRARIVIA.Platform.DataFeedManager.Replay;

public enum ReplayStates
{
	Stopped,
	Initializing,
	Initialized,
	Started,
	Paused
}
