using System.Threading.Tasks;

/// <summary>
/// Loads the remote campaign settings shown beside the licence.
/// </summary>
internal interface IAsyncSettingsLoader
{
	Task<TemplateQuery> LoadSettingsAsync();
}
