/*
 * A named news source with its settings that loads notifications asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BRARIVIA.Platform.Settings.Common;

internal interface INewsFeed
{
	string Source { get; }

	NewsFeedSettings Settings { get; }

	Task<IEnumerable<Notification>> LoadAsync();
}
