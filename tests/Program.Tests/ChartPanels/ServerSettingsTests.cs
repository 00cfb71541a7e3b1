/*
 * Drives ServerItemSynchronizer with a hand-set list of announced servers and a JSON settings
 * folder under a fresh temp path. It checks the defaults of an empty folder, then that
 * ResetServers makes the stored list match the announcement. A new synchronizer then reads the
 * list back to prove it was saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BRARIVIA.Core.Server;
using BRARIVIA.Platform.Settings.Connectors;
using Utils.Common.Serialization;
using Utils.Common.Settings;
using Xunit;

namespace Program.Tests.ChartPanels
{
    // The server list of the sign-in window (033's ServerItemSynchronizer): kept in the platform's settings
    // folder with the serializer the program sets up, and made to match the servers the sign-in server
    // announces.
    public class ServerSettingsTests
    {
        /// <summary>
        /// The list is set by hand and the change event is never raised, so the synchronizer only
        /// sees servers when it asks.
        /// </summary>
        private sealed class Announced : IServerDescriptionProvider
        {
            public IEnumerable<ServerDescription> ServerDescriptions { get; set; } = Array.Empty<ServerDescription>();
            public event Action<ServerDescription> ServerDescriptionChanged { add { } remove { } }
            public ServerDescription GetServerDescription(ServerTypes type) => ServerDescriptions.FirstOrDefault(x => x.Type == type);
        }

        /// <summary>
        /// Both synchronizers build their folder here, so the second reads what the first wrote;
        /// type names are written so stored items read back as their own types.
        /// </summary>
        private static SettingsGroup Folder(string path) => new SettingsGroup(path, ".json", new NewtonsoftJsonSerializer
        {
            IncludeTypeName = true,
            IndentedOutput = true,
        });

        [Fact]
        public void The_list_starts_with_the_local_services_and_follows_the_announced_servers_across_restarts()
        {
            var path = Path.Combine(Path.GetTempPath(), "server-settings-" + Guid.NewGuid().ToString("N"));
            var announced = new Announced();
            var servers = new ServerItemSynchronizer(Folder(path), announced);

            // An empty folder gives Gate and RecorderService, and only RecorderService has
            // connections active.
            var defaults = servers.GetServers().ToArray();
            Assert.Equal(new[] { ServerItemTypes.Gate, ServerItemTypes.RecorderService }, defaults.Select(x => x.Type));
            Assert.Equal(new[] { false, true }, defaults.Select(x => x.ConnectionsActive));

            // Item a matches announced id 5 through ServerDescriptionId; item b's id 7 is not
            // announced.
            servers.SetServers(defaults.Concat(new[]
            {
                new ServerItem { Id = "a", ServerDescriptionId = 5, Name = "old", Type = ServerItemTypes.Auth },
                new ServerItem { Id = "b", ServerDescriptionId = 7, Name = "gone", Type = ServerItemTypes.Router },
            }));
            announced.ServerDescriptions = new[]
            {
                new ServerDescription { Id = 5, Type = ServerTypes.Auth, Name = "auth", EndPoint = "127.0.0.1:7001" },
                new ServerDescription { Id = 6, Type = ServerTypes.Router, Name = "router", EndPoint = "127.0.0.1:7002" },
                new ServerDescription { Id = 8, Type = ServerTypes.MarketData, Name = "data", EndPoint = "127.0.0.1:7003" },
            };
            // After the reset, a (Auth, id 5) takes the name auth and endpoint 7001. The Router
            // item now holds description 6, named router. MarketData server 8 is not listed, and
            // the two local items stay first.
            servers.ResetServers();

            // The new synchronizer is given nothing announced, so it shows only what was stored.
            var stored = new ServerItemSynchronizer(Folder(path), new Announced()).GetServers().ToArray();
            Assert.Equal(new[] { ServerItemTypes.Gate, ServerItemTypes.RecorderService, ServerItemTypes.Auth, ServerItemTypes.Router },
                stored.Select(x => x.Type));
            Assert.Equal(new[] { "auth", "router" }, stored.Skip(2).Select(x => x.Name));
            Assert.Equal("127.0.0.1:7001", stored[2].EndPoint.ToString());
            Assert.Equal(6, stored[3].ServerDescriptionId);
            // Removes the temp folder so repeated runs leave nothing behind.
            Directory.Delete(path, true);
        }
    }
}
