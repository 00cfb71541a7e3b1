using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BRARIVIA.Bitmex;
using BRARIVIA.Core.Server;
using BRARIVIA.Platform.Providers.Notifications.Sounds;
using BRARIVIA.Platform.Settings.Connectors;
using OBVENO.DataFeedsCore;
using Utils.Common.Serialization;
using Utils.Common.Settings;
using Xunit;

namespace Program.Tests.Platform
{
    // The program's connector management (033's ConnectorManager over ConnectorSettingsManager2):
    // the stored connections are loaded, each gets its connector, auto-connect starts them behind
    // the licence check, and a removed connection takes its connector away.
    public class ConnectorManagerTests
    {
        /// <summary>
        /// These doubles give no servers and no templates, record the dialog messages and play no
        /// sound.
        /// </summary>
        private sealed class NoServers : IServerDescriptionProvider
        {
            public IEnumerable<ServerDescription> ServerDescriptions => Enumerable.Empty<ServerDescription>();
            public event Action<ServerDescription> ServerDescriptionChanged { add { } remove { } }
            public ServerDescription GetServerDescription(ServerTypes type) => null;
        }

        private sealed class NoTemplates : IRecommendedTemplateSource
        {
            public IEnumerable<ConnectorDescriptor> GetTemplates() => Enumerable.Empty<ConnectorDescriptor>();
            public void Reset() { }
        }

        private sealed class Dialogs : IDialogService2
        {
            public readonly List<string> Shown = new();
            public void ShowConfirmation(string title, string message, bool showCancel, Action callback = null) => Shown.Add(message);
        }

        private sealed class Silence : ISoundPlayer
        {
            public Task<bool> PlaySoundAsync(PlatformSounds sound, bool replaceAll = false) => Task.FromResult(false);
            public Task<bool> PlaySoundByNameAsync(string fileName, bool replaceAll = false) => Task.FromResult(false);
        }

        [Fact]
        public void Stored_connections_get_their_connectors_start_behind_the_licence_and_a_removed_one_takes_its_connector_away()
        {
            // Each run gets a fresh folder, so connections stored by other runs are not loaded.
            var dir = Path.Combine(Path.GetTempPath(), "connector-manager-" + Guid.NewGuid().ToString("N"));
            var group = new SettingsGroup(dir, ".json", new NewtonsoftJsonSerializer { IncludeTypeName = true });
            var account = new UnlicensedAccount();
            // One manager stores the connection. A second manager over the same group loads it on
            // Reset, as a new start would.
            new ConnectorSettingsManager2(group, account, new NoServers(), new NoTemplates())
                .AddSettings(new BitmexConnectorSettings { Name = "Stored", IsAutoConnectEnabled = true });

            var settings = new ConnectorSettingsManager2(group, account, new NoServers(), new NoTemplates());
            settings.Reset();
            var dialogs = new Dialogs();
            var manager = new ConnectorManager(settings, dialogs, new Silence(), new PlatformPathProvider(new HostAppConfig()), account);
            var failed = new List<IDataFeedConnector>();
            // Records the connectors that fail to start.
            manager.AddConnectorFailed((c, e) => failed.Add(c));
            manager.Reset();

            var stored = Assert.Single(settings.Settings);
            var connector = Assert.IsType<BitmexConnector>(Assert.Single(manager.GetConnectors()));
            Assert.Same(stored, manager.GetConnectorSettings(connector));

            // Under an unlicensed account, StartAll fails each connector, leaves it neither
            // connected nor connecting, and shows the licence-expired message once.
            manager.StartAll();
            Assert.Equal(new IDataFeedConnector[] { connector }, failed);
            Assert.False(connector.IsConnected || connector.IsConnecting);
            Assert.Equal(BRARIVIA.Localization.Strings.ConnectionLicenseExpired, Assert.Single(dialogs.Shown));

            // Removing the settings removes their connector, and restoring by those settings
            // afterwards gives null.
            settings.RemoveSettings(stored);
            Assert.Empty(manager.GetConnectors());
            Assert.Null(manager.RestoreConnector(stored));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void Listeners_hear_of_the_changes_they_subscribed_to_and_no_more_once_unsubscribed()
        {
            var dir = Path.Combine(Path.GetTempPath(), "connector-listeners-" + Guid.NewGuid().ToString("N"));
            var settings = new ConnectorSettingsManager2(new SettingsGroup(dir, ".json", new NewtonsoftJsonSerializer { IncludeTypeName = true }),
                new UnlicensedAccount(), new NoServers(), new NoTemplates());
            var heard = new List<string>();
            // Each handler records the kind of change and the setting's name.
            Action<BRARIVIA.Core.IConnectorSettings> added = s => heard.Add("added " + s.Name), changed = s => heard.Add("changed " + s.Name), removed = s => heard.Add("removed " + s.Name);
            settings.AddSettingsAddedHandler(added);
            settings.AddSettingsChangedHandler(changed);
            settings.AddSettingsRemovedHandler(removed);

            var one = new BitmexConnectorSettings { Name = "One" };
            settings.AddSettings(one);
            settings.SetSettings(one);
            settings.RemoveSettings(one);
            settings.RemoveSettingsAddedHandler(added);
            settings.RemoveSettingsChangedHandler(changed);
            settings.RemoveSettingsRemovedHandler(removed);
            // Once the handlers are removed, the same changes go unheard and only the first three
            // entries remain.
            settings.AddSettings(one);
            settings.SetSettings(one);
            settings.RemoveSettings(one);

            Assert.Equal(new[] { "added One", "changed One", "removed One" }, heard);
            Directory.Delete(dir, true);
        }
    }
}
