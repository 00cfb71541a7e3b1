using System.Threading.Tasks;

/// <summary>
/// Fetches the current promotion window from the platform's server (RemoteStatusFetcher); the
/// licence dialog shows it.
/// </summary>
internal interface IAsyncSettingsLoader
{
	Task<TemplateQuery> LoadSettingsAsync();
}
