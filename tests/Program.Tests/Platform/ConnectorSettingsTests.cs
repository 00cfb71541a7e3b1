using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BRARIVIA.Core.Server;
using BRARIVIA.Platform.Settings.Connectors;
using Utils.Common.Serialization;
using Utils.Common.Settings;
using Xunit;

namespace Program.Tests.Platform
{
    // The program's connector settings (033's ConnectorSettingsManager2): it loads the saved
    // connections, adds a simulator connection for each simulator server the licence grants on the
    // first run (none here: the account grants nothing), and saves the list back.
    public class ConnectorSettingsTests
    {
        private sealed class Servers : IServerDescriptionProvider
        {
            public Servers(params ServerDescription[] servers) => ServerDescriptions = servers;

            public IEnumerable<ServerDescription> ServerDescriptions { get; }

            public event Action<ServerDescription> ServerDescriptionChanged { add { } remove { } }

            public ServerDescription GetServerDescription(ServerTypes type) => ServerDescriptions.FirstOrDefault(x => x.Type == type);
        }

        private sealed class NoTemplates : IRecommendedTemplateSource
        {
            public IEnumerable<ConnectorDescriptor> GetTemplates() => Enumerable.Empty<ConnectorDescriptor>();

            public void Reset()
            {
            }
        }

        private static ConnectorSettingsManager2 Load(SettingsGroup group, IAccountInfoProvider account, IServerDescriptionProvider servers)
        {
            var manager = new ConnectorSettingsManager2(group, account, servers, new NoTemplates());
            manager.Reset();
            return manager;
        }

        [Fact]
        public void An_added_simulator_is_saved_loaded_back_under_its_server_name_and_dropped_with_its_server()
        {
            var dir = Path.Combine(Path.GetTempPath(), "connector-settings-" + Guid.NewGuid().ToString("N"));
            var group = new SettingsGroup(dir, ".json", new NewtonsoftJsonSerializer { IncludeTypeName = true });
            var sim = new Servers(new ServerDescription { Id = 7, Name = "Sim", Type = ServerTypes.Emulation, EndPoint = "127.0.0.1:1" },
                new ServerDescription { Id = 8, Name = "Other", Type = ServerTypes.Emulation, EndPoint = "127.0.0.1:2" });

            var first = Load(group, new UnlicensedAccount(), sim);
            Assert.Empty(first.Settings);

            // as the add-connector window makes it for the chosen simulator server
            first.AddSettings(new ObvenoSimConnectorSettings(sim.GetServerDescription(ServerTypes.Emulation)) { Name = "My simulator" });

            // the server keeps its id under a new name: the connection shows the server's name
            var renamed = new Servers(new ServerDescription { Id = 7, Name = "Sim 2", Type = ServerTypes.Emulation, EndPoint = "127.0.0.1:1" });
            var loaded = Assert.IsType<ObvenoSimConnectorSettings>(Assert.Single(Load(group, new UnlicensedAccount(), renamed).Settings));
            Assert.Equal((7L, "Sim 2", "My simulator"), (loaded.ServerDescriptionId, loaded.Type, loaded.Name));

            Assert.Empty(Load(group, new UnlicensedAccount(), new Servers()).Settings);
            Directory.Delete(dir, true);
        }
    }
}
