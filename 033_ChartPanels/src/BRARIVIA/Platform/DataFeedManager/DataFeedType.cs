/*
 * Names where a data feed comes from: the client, the server, both, or a continuum option.
 */
namespace BRARIVIA.Platform.DataFeedManager;

public enum DataFeedType
{
	ClientDataFeed,
	OurFeedFromServer,
	Both,
	CQGContinuum
}
