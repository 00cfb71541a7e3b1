using System;
using System.Collections.Generic;
using System.Linq;
using Utils.Common.Serialization;
using Utils.Common.Settings;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.Strategies;
using OBVENO.Strategies.ATM;
using BRARIVIA.Docking.Extensions;

/// <summary>
/// The collection of strategy templates and ability to manage them.
/// </summary>
internal sealed class StrategyTemplateManager : ITemplateStore
{
    private const string fileName = "StrategyTemplates";
    private const string oldFileName = "StrategyTemplatesLegacy";

    private readonly List<StrategyTemplateSettings> _templates;
    private readonly SettingsGroup _settings;
    private readonly ISerializer _serializer;

    /// <summary>
    /// Initializes a new instance of the <see cref="StrategyTemplateManager"/> class.
    /// </summary>
    public StrategyTemplateManager(
        SettingsGroup settings,
        ISerializer serializer)
    {
        if (settings == null)
        {
            throw new ArgumentNullException(nameof(settings));
        }

        if (serializer == null)
        {
            throw new ArgumentNullException(nameof(serializer));
        }

        _settings = settings;
        _serializer = serializer;
        _templates = new List<StrategyTemplateSettings>();
    }

    /// <summary>
    /// Gets ATM templates.
    /// </summary>
    public IEnumerable<StrategyTemplateSettings> Templates => _templates;

    /// <summary>
    /// Triggered when a new atm strategy template added to collection.
    /// </summary>
    public event Action<StrategyTemplateSettings> TemplateAdded;
    /// <summary>
    /// Triggered after a template is removed from collection.
    /// </summary>
    public event Action<StrategyTemplateSettings> TemplateChanged;
    /// <summary>
    /// Triggered when a template that is already in collection is saved again.
    /// </summary>
    public event Action<StrategyTemplateSettings> TemplateDeleted;

    /// <summary>
    /// Load stored settings.
    /// </summary>
    public void Reload()
    {
        var storage = new StrategyTemplatesSettings();
        if (_settings.Storage.Exists(fileName))
        {
            storage = _settings.Load<StrategyTemplatesSettings>(fileName);
        }
        else if (_settings.Storage.Exists(oldFileName))
        {
            // The legacy file gets its strategy namespaces fixed before it is deserialized. It is
            // then deleted and rewritten under the current name, so later loads take the first
            // branch.
            storage = _settings.Load<StrategyTemplatesSettings>(
                oldFileName,
                prepareData: d => d.FixStrategiesNamespaces());
            _settings.Storage.Delete(oldFileName);
            _settings.Save(fileName, storage);
        }

        // Loaded templates replace whatever the list already holds.
        _templates.Clear();
        _templates.AddRange(storage.Templates);
    }

    /// <summary>
    /// Add new template of strategy.
    /// </summary>
    public void SaveTemplate(StrategyTemplateSettings template)
    {
        if (template == null)
        {
            throw new ArgumentNullException(nameof(template));
        }

        // The handler is chosen before the list changes. Saving a template that is already in the
        // list raises TemplateDeleted; a new one raises TemplateAdded.
        var handler = TemplateDeleted;
        if (!_templates.Contains(template))
        {
            _templates.Add(template);
            handler = TemplateAdded;
        }

        // The file is written before subscribers are told, so handlers see the stored state.
        Save();

        handler?.Invoke(template);
    }

    /// <summary>
    /// Remove strategy template.
    /// </summary>
    public void DeleteTemplate(StrategyTemplateSettings template)
    {
        if (template == null)
        {
            throw new ArgumentNullException(nameof(template));
        }

        // Removing a template that is not in the list does nothing: no save and no event.
        var result = _templates.Remove(template);
        if (!result)
        {
            return;
        }

        Save();
        TemplateChanged?.Invoke(template);
    }

    /// <summary>
    /// Creates new settings entry and returns it.
    /// </summary>
    public StrategyTemplateSettings CreateTemplate(string name, IATMStrategy strategy)
    {
        if (name == null)
        {
            throw new ArgumentNullException(nameof(name));
        }

        if (strategy == null)
        {
            throw new ArgumentNullException(nameof(strategy));
        }

        try
        {
            // The strategy is cloned so that renaming it does not change the caller's instance.
            var template = strategy.Clone();
            template.Name = name;
            var result = new StrategyTemplateSettings
            {
                Name = name,
                Template = _serializer.SerializeAsString(template)
            };

            return result;
        }
        catch (Exception e)
        {
            // Any clone or serialization failure is rethrown with a localized message, keeping the
            // cause as the inner exception.
            throw new InvalidOperationException(Messages.StrategyTemplateCreationError, e);
        }
    }

    /// <summary>
    /// Gets actual strategy instance based on settings.
    /// </summary>
    public IATMStrategy InstantiateTemplate(StrategyTemplateSettings templateSettings)
    {
        if (templateSettings == null)
        {
            throw new ArgumentNullException(nameof(templateSettings));
        }

        var result = _serializer.Deserialize<IATMStrategy>(templateSettings.Template);
        // The name stored in the settings overrides whatever name the serialized strategy carried.
        result.Name = templateSettings.Name;

        return result;
    }

    private void Save()
    {
        // The whole current list is written each time, so the file always mirrors _templates.
        var storage = new StrategyTemplatesSettings
        {
            Templates = _templates.ToArray()
        };

        _settings.Save(fileName, storage);
    }
}
