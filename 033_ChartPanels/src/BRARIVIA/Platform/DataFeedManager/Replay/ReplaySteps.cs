/*
 * The two phases of replay work: loading data and processing it.
 */
namespace BRARIVIA.Platform.DataFeedManager.Replay;

public enum ReplaySteps
{
	LoadingData,
	ProcessingData
}
