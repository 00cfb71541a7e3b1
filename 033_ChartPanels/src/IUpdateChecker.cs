using System.Threading.Tasks;

/// <summary>
/// Asks the update server for the newest version and the licence it carries.
/// </summary>
internal interface IUpdateChecker
{
	Task<ProductLicense> LoadUpdateInfoAsync(bool downloadImages);
}
