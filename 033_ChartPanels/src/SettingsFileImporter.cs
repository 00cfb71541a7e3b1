/*
 * Copies parameter template settings from files into a settings group. InitializeAsync runs
 * ImportSettings on a thread-pool task, which scans the directory the path provider returns for
 * the configured path kind. Each file whose name ends with the suffix is deserialized, marked as
 * non-system and saved under its file name without extension. Names already in the group are
 * skipped case-insensitively, so stored entries are never overwritten, and a file that fails is
 * logged and skipped without stopping the rest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BRARIVIA.Core.Settings;
using BRARIVIA.Docking;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Platform.Providers.Interfaces;
using BRARIVIA.Platform.Settings.Common;
using Utils.Common.Logging;
using Utils.Common.Serialization;
using Utils.Common.Settings;

sealed class SettingsFileImporter<T0> : IAsyncLifecycle where T0 : ParameterTemplateSettings
{
    private readonly string suffix;
    private readonly PlatformPaths pathKind;
    private readonly PathProvider pathProvider;
    private readonly SettingsGroup settingsGroup;
    private readonly ISerializer serializer;
    /// <summary>
    /// pathKind and settingsGroup are not checked; a null settingsGroup only throws when
    /// ImportSettings first calls GetNames.
    /// </summary>
    public SettingsFileImporter(string suffix, PlatformPaths pathKind, PathProvider pathProvider, SettingsGroup settingsGroup, ISerializer serializer)
    {
        if (suffix == null)
        {
            throw new ArgumentNullException("suffix");
        }
        if (pathProvider == null)
        {
            throw new ArgumentNullException("pathProvider");
        }
        if (serializer == null)
        {
            throw new ArgumentNullException("serializer");
        }
        this.suffix = suffix;
        this.pathKind = pathKind;
        this.pathProvider = pathProvider;
        this.settingsGroup = settingsGroup;
        this.serializer = serializer;
    }
    private IEnumerable<string> GetFiles()
    {
        var directory = ((IAppDataPathProvider<PlatformPaths>)this.pathProvider).GetPath(this.pathKind, true);
        if (!Directory.Exists(directory))
        {
            // A missing directory yields no files rather than an exception, so the import then
            // saves nothing.
            return Enumerable.Empty<string>();
        }
        // For example, a suffix of ".tpl" gives the search pattern "*.tpl".
        var files = Directory.EnumerateFiles(directory, "*" + this.suffix);
        return files;
    }
    private T0 ReadSettings(string file)
    {
        var data = File.ReadAllBytes(file);
        var settings = this.serializer.Deserialize<T0>(data);
        return settings;
    }
    public Task InitializeAsync()
    {
        var task = Task.Run(ImportSettings);
        return task;
    }
    public void ImportSettings()
    {
        // The existing names are lower-cased once and taken as a snapshot before the loop, so
        // entries saved by this loop are not part of it.
        var existingNames = (from name in this.settingsGroup.GetNames()
                             select name.ToLowerInvariant()).ToArray();
        foreach (var file in GetFiles())
        {
            try
            {
                // A file "Foo.tpl" is stored as "Foo" and compared as "foo", so an existing "FOO"
                // causes it to be skipped.
                var name = Path.GetFileNameWithoutExtension(file);
                if (existingNames.Contains(name.ToLowerInvariant()))
                {
                    continue;
                }
                var settings = this.ReadSettings(file);
                // Cleared on every import, whatever the file held, so imported templates are
                // always stored as user templates.
                settings.IsSystem = false;
                this.settingsGroup.Save(name, settings);
            }
            catch (Exception exception)
            {
                LoggerHelper.LogError(this, "Не удалось считать настройки параметра для файла " + file + " ", exception);
            }
        }
    }
}
