/*
 * Keeps the in-memory list of connector settings, loads it from a settings group and writes the
 * whole list back under the same "Settings" key after each public add, change or remove. Reset
 * fills the list from storage, dropping emulation entries whose server description no longer
 * exists. It then adds default emulation and template-based connectors that the account's features
 * call for. Subscribers get added, modified and removed callbacks through the handler methods, and
 * each callback fires after the list itself has changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRARIVIA.Core;
using BRARIVIA.Core.Server;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Platform.Settings.Connectors;
using Utils.Common;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;
using Utils.Common.Settings;

internal sealed class ConnectorSettingsManager2 : BaseLoggerSource, IConnectorSettingsCollection
{
    /// <summary>
    /// Backing list of every settings object; Settings exposes its Cache, and Save persists that
    /// same view.
    /// </summary>
    private readonly SyncList<IConnectorSettings> settings = new ();
    private readonly SettingsGroup m_settingsGroup;
    private readonly IAccountInfoProvider m_accountInfoProvider;
    private readonly IServerDescriptionProvider m_serverDescriptionProvider;
    private readonly IRecommendedTemplateSource m_templateSource;
    /// <summary>
    /// Private events reachable only through the Add/Remove handler methods below.
    /// </summary>
    private event Action<IConnectorSettings> added;
    private event Action<IConnectorSettings> modified;
    private event Action<IConnectorSettings> removed;

    public ConnectorSettingsManager2(SettingsGroup settingsGroup, IAccountInfoProvider accountInfoProvider,
        IServerDescriptionProvider serverDescriptionProvider, IRecommendedTemplateSource templateSource)
    {
        this.m_settingsGroup = settingsGroup ?? throw new ArgumentNullException(nameof(settingsGroup));
        this.m_accountInfoProvider = accountInfoProvider ?? throw new ArgumentNullException(nameof(accountInfoProvider));
        this.m_serverDescriptionProvider = serverDescriptionProvider ?? throw new ArgumentNullException(nameof(serverDescriptionProvider));
        this.m_templateSource = templateSource ?? throw new ArgumentNullException(nameof(templateSource));

        this.LoggerName = "Settings";
    }

    public IEnumerable<IConnectorSettings> Settings =>
        this.settings.Cache;

    public void AddSettingsAddedHandler(Action<IConnectorSettings> handler) =>
        this.added += handler;

    public void AddSettingsRemovedHandler(Action<IConnectorSettings> handler) =>
        this.removed += handler;

    public void AddSettingsChangedHandler(Action<IConnectorSettings> handler) =>
        this.modified += handler;

    public void RemoveSettingsAddedHandler(Action<IConnectorSettings> handler) =>
        this.added -= handler;

    public void RemoveSettingsRemovedHandler(Action<IConnectorSettings> handler) =>
        this.removed -= handler;

    public void RemoveSettingsChangedHandler(Action<IConnectorSettings> handler) =>
        this.modified -= handler;

    /// <summary>
    /// Reset never calls Save, so defaults created here stay in memory until the next public add,
    /// change or remove persists the list.
    /// </summary>
    public void Reset()
    {
        var isDefaultLoaded = false;

        foreach (var settings in this.m_settingsGroup.Load<IEnumerable<IConnectorSettings>>(
            "Settings", 
            () =>
            {
                // Runs only when the group has nothing stored, which marks a first start so the
                // feature-based defaults below are created.
                isDefaultLoaded = true;
                return Enumerable.Empty<IConnectorSettings>();
            }, 
            args =>
            {
                // Marks the load error as handled and logs it.
                args.Handled = true;
                this.LogError("Can't load connector settings.", args.Error, true);
            })
        )
        {
            // Stored emulation settings are tied to a server description by id; the Type name is
            // refreshed from the current description, and entries with no matching emulation
            // server are skipped.
            if (settings is ObvenoSimConnectorSettings obvenoSimSettings)
            {
                var serverDescription = this.m_serverDescriptionProvider.ServerDescriptions
                    .FirstOrDefault(o => o.Type == ServerTypes.Emulation && o.Id == obvenoSimSettings.ServerDescriptionId);

                if (serverDescription == null)
                {
                    continue;
                }

                obvenoSimSettings.Type = serverDescription.Name;
            }

            this.AddCore(settings);
        }

        // On a first start, defaults are chosen by HasFeature; the pass after it uses
        // HasFeatureAccess and runs on every Reset.
        if (isDefaultLoaded)
        {
            this.CreateDefaultConnectorSettings(
                o => AccountInfoExtensions.HasFeature(this.m_accountInfoProvider, o),
                o => AccountInfoExtensions.HasFeature(this.m_accountInfoProvider, o));
        }

        this.CreateDefaultConnectorSettings(
            o => AccountInfoExtensions.HasFeatureAccess(this.m_accountInfoProvider, o),
            o => AccountInfoExtensions.HasFeatureAccess(this.m_accountInfoProvider, o));
    }

    public void AddSettings(IConnectorSettings settings)
    {
        if (settings == null)
        {
            throw new ArgumentNullException(nameof(settings));
        }

        this.AddCore(settings);
        this.Save();
    }

    public void SetSettings(IConnectorSettings settings)
    {
        if (settings == null)
        {
            throw new ArgumentNullException(nameof(settings));
        }

        // The list is not touched here: the caller has already changed the object, so this only
        // notifies subscribers and re-saves the whole collection.
        this.modified?.Invoke(settings);
        this.Save();
    }

    public void RemoveSettings(IConnectorSettings settings)
    {
        if (settings == null)
        {
            throw new ArgumentNullException(nameof(settings));
        }

        this.settings.Remove(settings);
        this.removed?.Invoke(settings);
        this.Save();
    }

    /// <summary>
    /// Shared by loading, defaults and AddSettings; it adds without saving, so callers decide
    /// whether to persist.
    /// </summary>
    private void AddCore(IConnectorSettings o)
    {
        this.settings.Add(o);
        this.added?.Invoke(o);
    }

    private void Save() =>
        this.m_settingsGroup.Save("Settings", this.Settings);

    /// <summary>
    /// The two predicates filter emulation servers and templates. A server is skipped if any
    /// existing emulation settings already use its id. A template is skipped if a setting of
    /// exactly its connector type already exists. Because of this check, repeated passes do not
    /// create duplicates.
    /// </summary>
    private void CreateDefaultConnectorSettings(Func<ServerDescription, bool> isServerRequired, Func<ConnectorDescriptor, bool> isTemplateRequired)
    {
        foreach (var serverDescription in this.m_serverDescriptionProvider.ServerDescriptions.Where(o => o.Type == ServerTypes.Emulation))
        {
            if (!isServerRequired(serverDescription))
            {
                continue;
            }

            // The cast yields null for non-emulation settings, so those never match a server id.
            if (!this.Settings.Any(o => (o as ObvenoSimConnectorSettings)?.ServerDescriptionId == serverDescription.Id))
            {
                var settingsObvenoSim = new ObvenoSimConnectorSettings(serverDescription)
                {
                    IsAutoConnectEnabled = true,
                    IsMarketDataEnabled = true,
                    Type = serverDescription.Name
                };
                this.AddCore(settingsObvenoSim);
            }
        }

        foreach (var template in this.m_templateSource.GetTemplates())
        {
            if (!isTemplateRequired(template) ||
                this.Settings.Any(o => o.GetType() == template.GetConnectorType()))
            {
                continue;
            }
            this.CreateDefaultConnectorSettings(template);
        }
    }

    /// <summary>
    /// Builds settings from a template with auto-connect and market data switched on. For
    /// login/password connectors, it copies the credentials of the resolved IServerConnector and
    /// stores the password as a secure string.
    /// </summary>
    private void CreateDefaultConnectorSettings(ConnectorDescriptor template)
    {
        var settings = template.CreateSettings();

        settings.IsAutoConnectEnabled = true;
        settings.IsMarketDataEnabled = true;

        if (settings is ILoginPasswordConnectorSettings loginPasswordSettings)
        {
            var connector = this.Resolve<IServerConnector>();

            loginPasswordSettings.Login = connector.Login;
            loginPasswordSettings.Password = connector.Password.ToSecureString();
        }

        this.AddCore(settings);
    }
}
