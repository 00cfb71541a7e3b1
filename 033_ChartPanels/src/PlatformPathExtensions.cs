/*
 * Extension methods that map each folder role onto the app-data path provider. Every method casts
 * the PathProvider to IAppDataPathProvider<PlatformPaths> and calls GetPath with one PlatformPaths
 * member, an optional subfolder and a create-folder flag. The methods hold no state and can be
 * called in any order. Those with a subFolder parameter pass it through with the same
 * PlatformPaths member as their counterpart without one.
 */
using BRARIVIA.Docking.Providers;
using BRARIVIA.Platform.Providers.Interfaces;
using Utils.Common;

internal static class PlatformPathExtensions
{
	public static string GetRootSettingsPath(this PathProvider p)
	{
		// Asks GetPath to create the folder and then also passes the result through
		// CreateIfNotExists. As in every method here, the cast throws InvalidCastException if p
		// does not implement IAppDataPathProvider<PlatformPaths>.
		return ((IAppDataPathProvider<PlatformPaths>)p).GetPath(PlatformPaths.RootSettings, true).CreateIfNotExists();
	}

	public static string GetNamedRootPath(this PathProvider p, string subFolder)
	{
		// Unlike most methods here, the create flag is fixed to true rather than left to the
		// caller.
		return ((IAppDataPathProvider<PlatformPaths>)p).GetPath(PlatformPaths.RootSettings, subFolder, true);
	}

	public static string GetPlatformPath(this PathProvider p, bool createFolder)
	{
		return ((IAppDataPathProvider<PlatformPaths>)p).GetPath(PlatformPaths.Account, createFolder);
	}

	public static string GetPlatformPathForSubfolder(this PathProvider p, string subFolder, bool createFolder)
	{
		return ((IAppDataPathProvider<PlatformPaths>)p).GetPath(PlatformPaths.Account, subFolder, createFolder);
	}

	/// <summary>
	/// The numbered names map to template folders: Secondary to ChartPanelTemplates, Tertiary to
	/// DomPanelTemplates, Quaternary to HeatmapPanelTemplates, Quinary to
	/// TimeAndSalesPanelTemplates and Senary to VolumeAnalysisPanelTemplates.
	/// </summary>
	public static string GetSecondaryPlatformPath(this PathProvider p, bool createFolder)
	{
		return ((IAppDataPathProvider<PlatformPaths>)p).GetPath(PlatformPaths.ChartPanelTemplates, createFolder);
	}

	public static string GetSecondaryPlatformPathForSubfolder(this PathProvider p, string subFolder, bool createFolder)
	{
		return ((IAppDataPathProvider<PlatformPaths>)p).GetPath(PlatformPaths.ChartPanelTemplates, subFolder, createFolder);
	}

	public static string GetTertiaryPlatformPath(this PathProvider p, bool createFolder)
	{
		return ((IAppDataPathProvider<PlatformPaths>)p).GetPath(PlatformPaths.DomPanelTemplates, createFolder);
	}

	public static string GetTertiaryPlatformPathForSubfolder(this PathProvider p, string subFolder, bool createFolder)
	{
		return ((IAppDataPathProvider<PlatformPaths>)p).GetPath(PlatformPaths.DomPanelTemplates, subFolder, createFolder);
	}

	public static string GetQuaternaryPlatformPath(this PathProvider p, bool createFolder)
	{
		return ((IAppDataPathProvider<PlatformPaths>)p).GetPath(PlatformPaths.HeatmapPanelTemplates, createFolder);
	}

	public static string GetQuaternaryPlatformPathForSubfolder(this PathProvider p, string subFolder, bool createFolder)
	{
		return ((IAppDataPathProvider<PlatformPaths>)p).GetPath(PlatformPaths.HeatmapPanelTemplates, subFolder, createFolder);
	}

	public static string GetQuinaryPlatformPath(this PathProvider p, bool createFolder)
	{
		return ((IAppDataPathProvider<PlatformPaths>)p).GetPath(PlatformPaths.TimeAndSalesPanelTemplates, createFolder);
	}

	public static string GetPlatformPathNamed(this PathProvider p, string name)
	{
		return ((IAppDataPathProvider<PlatformPaths>)p).GetPath(PlatformPaths.LegacyLayouts, name, true);
	}

	public static string GetDefaultSettingsPath(this PathProvider p)
	{
		// Resolves a folder under LegacyLayouts whose name is read by numeric id from the embedded
		// string table. The folder is requested with creation, because GetPlatformPathNamed always
		// passes true.
		return p.GetPlatformPathNamed(EmbeddedStringLoader.Lookup(1805349003));
	}

	public static string GetQuinaryPlatformPathForSubfolder(this PathProvider p, string subFolder, bool createFolder)
	{
		return ((IAppDataPathProvider<PlatformPaths>)p).GetPath(PlatformPaths.TimeAndSalesPanelTemplates, subFolder, createFolder);
	}

	public static string GetSenaryPlatformPath(this PathProvider p, bool createFolder)
	{
		return ((IAppDataPathProvider<PlatformPaths>)p).GetPath(PlatformPaths.VolumeAnalysisPanelTemplates, createFolder);
	}

	public static string GetSenaryPlatformPathForSubfolder(this PathProvider p, string subFolder, bool createFolder)
	{
		return ((IAppDataPathProvider<PlatformPaths>)p).GetPath(PlatformPaths.VolumeAnalysisPanelTemplates, subFolder, createFolder);
	}

	public static string GetLastPlatformPath(this PathProvider p, bool createFolder)
	{
		// Uses Accounts, a different PlatformPaths member from the Account used by
		// GetPlatformPath.
		return ((IAppDataPathProvider<PlatformPaths>)p).GetPath(PlatformPaths.Accounts, createFolder);
	}
}
