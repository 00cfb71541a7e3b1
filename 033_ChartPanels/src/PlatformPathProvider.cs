/*
 * Supplies the application's folder paths, one for each PlatformPaths member, taking overrides
 * from the appSettings configuration section. The constructor first sets three process environment
 * variables: the entry assembly's path, a value from productInfo and the user's Documents folder.
 * ResolvePath expands %VAR% references in configured values, so these variables must exist before
 * paths are resolved. ExecutableFilePath is worked out on first read from the entry assembly's
 * location.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.DataAnnotations.Schema;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using Utils.Common;
using Utils.Common.AutomaticUpdater;

internal sealed class PlatformPathProvider :
  BRARIVIA.Docking.Providers.AppDataPathProviderBase<BRARIVIA.Platform.Providers.Interfaces.PlatformPaths>,
  PathProvider,
  BRARIVIA.Docking.Providers.IAppDataPathProvider<BRARIVIA.Platform.Providers.Interfaces.PlatformPaths>,
  IApplicationPathsProvider
{
  private readonly Lazy<string> executableFilePath;

  public PlatformPathProvider(IProductInfo productInfo)
  {
    // Entry assembly location with its extension swapped; Lazy defers this until
    // ExecutableFilePath is first read.
    this.executableFilePath = new Lazy<string>(() => Path.ChangeExtension(Assembly.GetEntryAssembly().Location, EmbeddedStringLoader.Lookup(1805354078)));
    string path = System.Reflection.Assembly.GetEntryAssembly().GetPath();
    Environment.SetEnvironmentVariable(EmbeddedStringLoader.Lookup(1805354020), path);
    Environment.SetEnvironmentVariable(EmbeddedStringLoader.Lookup(1805354033), productInfo.__n1508e6bc9c6c7a4237392f83());
    Environment.SetEnvironmentVariable(EmbeddedStringLoader.Lookup(1805353991), Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
  }

  protected override BRARIVIA.Platform.Providers.Interfaces.PlatformPaths GetRootKey()
  {
    return BRARIVIA.Platform.Providers.Interfaces.PlatformPaths.RootSettings;
  }

  protected override IDictionary<BRARIVIA.Platform.Providers.Interfaces.PlatformPaths, string> LoadPaths()
  {
    IEnumerable<BRARIVIA.Platform.Providers.Interfaces.PlatformPaths> enumerable = ((IEnumerable) Enum.GetValues(typeof (BRARIVIA.Platform.Providers.Interfaces.PlatformPaths))).Cast<BRARIVIA.Platform.Providers.Interfaces.PlatformPaths>();
    return (IDictionary<BRARIVIA.Platform.Providers.Interfaces.PlatformPaths, string>) enumerable.ToDictionary<BRARIVIA.Platform.Providers.Interfaces.PlatformPaths, BRARIVIA.Platform.Providers.Interfaces.PlatformPaths, string>(
      pathKey => pathKey,
      new Func<BRARIVIA.Platform.Providers.Interfaces.PlatformPaths, string>(PlatformPathProvider.ResolvePath));
  }

  private static string ResolvePath(BRARIVIA.Platform.Providers.Interfaces.PlatformPaths pathKey)
  {
    string key = pathKey.ToString();
    // Setting name is the member's Column attribute Name when present, else the member name
    // itself.
    string str = typeof (BRARIVIA.Platform.Providers.Interfaces.PlatformPaths).GetField(key).GetCustomAttribute<ColumnAttribute>()?.Name ?? key;
    NameValueCollection appSettings = ConfigurationManager.AppSettings;
    // Missing setting falls back to the member name, not the attribute name. For example, a member
    // Logs with no attribute and no "Logs" setting resolves to "Logs". A present value has its
    // environment variable references expanded.
    return !((IEnumerable<string>) appSettings.AllKeys).Contains<string>(str) ? key : Environment.ExpandEnvironmentVariables(appSettings[str]);
  }

  public string ExecutableFilePath
  {
    get
    {
      return this.executableFilePath.Value;
    }
  }

  public string BaseDirectory
  {
    get
    {
      return AppContext.BaseDirectory;
    }
  }
}
