/*
 * Resolves paths for a folder key, optionally with a file; isFullPath picks the full form, and
 * TFolders is contravariant.
 */
namespace BRARIVIA.Docking.Providers
{
	public interface IAppDataPathProvider<in TFolders>
	{
		string GetPath(TFolders folder, bool isFullPath);
		string GetPath(TFolders folder, string file, bool isFullPath);
	}
}
