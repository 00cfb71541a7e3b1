/// <summary>
/// The platform's path provider as its callers take it: they cast it to
/// IAppDataPathProvider&lt;PlatformPaths&gt; or IApplicationPathsProvider for the folder they ask for
/// (PlatformPathExtensions); PlatformPathProvider implements it.
/// </summary>
public interface PathProvider : BRARIVIA.Docking.Providers.IAppDataPathProvider<BRARIVIA.Platform.Providers.Interfaces.PlatformPaths>
{
}
