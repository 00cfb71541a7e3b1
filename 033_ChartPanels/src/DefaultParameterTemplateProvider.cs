/// <summary>
/// Stores, reads and removes default template names per key in the session's
/// MainViewModel.DefaultTemplates dictionary. LoadDefault looks up that name and loads the named
/// template from the group's templates subfolder in the settings group. When no name is stored, it
/// calls the caller's factory instead.
/// </summary>
internal sealed class DefaultParameterTemplateProvider : BRARIVIA.Docking.Providers.IDefaultParameterTemplateProvider
{
    private readonly WorkspaceSession session;
    private readonly Utils.Common.Settings.SettingsGroup settingsGroup;

    public DefaultParameterTemplateProvider(WorkspaceSession session, Utils.Common.Settings.SettingsGroup settingsGroup)
    {
        // Both dependencies are checked here, so the other methods can use them without null
        // checks.
        if (session == null)
        {
            throw new System.ArgumentNullException(EmbeddedStringLoader.Lookup(1805356490));
        }
        if (settingsGroup is null)
        {
            throw new System.ArgumentNullException(EmbeddedStringLoader.Lookup(1805356497));
        }
        this.session = session;
        this.settingsGroup = settingsGroup;
    }

    public void SetDefault(string key, string name)
    {
        ChartPanels.MainViewModel mainViewModel = session.MainViewModel;
        // TryAdd fails only when the key already exists, and then the indexer overwrites it, so a
        // repeated SetDefault replaces the earlier name.
        if (!mainViewModel.DefaultTemplates.TryAdd(key, name))
        {
            mainViewModel.DefaultTemplates[key] = name;
        }
    }

    public void Delete(string key)
    {
        session.MainViewModel.DefaultTemplates.Remove(key);
    }

    public string GetDefaultName(string key)
    {
        if (session.MainViewModel.DefaultTemplates.TryGetValue(key, out string name))
        {
            return name;
        }
        // An empty string, not null, means no default is stored; LoadDefault checks for both.
        return string.Empty;
    }

    /// <summary>
    /// Loads the panel group's default template from its templates folder; with no default named,
    /// or a stored one that is missing, the factory supplies the value.
    /// </summary>
    public TParameter LoadDefault<TParameter>(string groupName, string extension, System.Func<TParameter> factory = null) where TParameter : class
    {
        // The wrapper holds the caller's factory so that the settings loader can build a fresh
        // ParameterTemplateSettings whose Value comes from that factory.
        ParameterTemplateFactory<TParameter> templateFactory = new ParameterTemplateFactory<TParameter> { valueFactory = factory };
        string name = GetDefaultName(groupName);
        if (string.IsNullOrEmpty(name))
        {
            // With no name and no factory, the result is null.
            return factory?.Invoke();
        }
        // The `as` cast gives null, rather than throwing, when the loaded Value is not a
        // TParameter.
        return BRARIVIA.Docking.Extensions.ViewExtension.GetTemplatesSubGroup(settingsGroup, groupName, extension).Load(name, templateFactory.CreateTemplateSettings).Value as TParameter;
    }

    private sealed class ParameterTemplateFactory<T> where T : class
    {
        public System.Func<T> valueFactory;

        internal BRARIVIA.Docking.Settings.ParameterTemplateSettings CreateTemplateSettings()
        {
            BRARIVIA.Docking.Settings.ParameterTemplateSettings settings = new BRARIVIA.Docking.Settings.ParameterTemplateSettings();
            // A null valueFactory leaves Value null.
            settings.Value = valueFactory?.Invoke();
            return settings;
        }
    }
}
