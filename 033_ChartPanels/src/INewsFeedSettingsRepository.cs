/*
 * Repository of news feed settings keyed by Guid, adding batch removal, batch enabling and an
 * asynchronous save that returns an ItemVisibility.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BRARIVIA.Platform.Settings.Common;

internal interface INewsFeedSettingsRepository : IRepository<NewsFeedSettings, Guid>
{
	Task RemoveAsync(IEnumerable<Guid> ids);

	Task EnableAsync(IEnumerable<Guid> ids);

	Task<ItemVisibility> SaveAsync(NewsFeedSettings settings);
}
