using OBVENO.DataFeedsCore;

/// <summary>
/// Maps a security to its instrument feed.
/// </summary>
public interface IFeedResolver
{
	InstrumentFeed GetFeed(Security security);
}
