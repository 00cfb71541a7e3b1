/*
 * Keeps the project's list of server entries in settings and merges it with the server
 * descriptions reported by a provider. GetServers reads the stored list and passes a default list
 * holding a LAN gate and a local data feed; SetServers writes a list back. ResetServers, which
 * LoadServersAsync also runs on the thread pool, updates entries linked to a description, drops
 * linked entries whose description is gone, and appends entries for descriptions not yet linked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Utils.Common.Network;
using Utils.Common.Settings;
using Utils.Common.Validation;
using BRARIVIA.Core.Server;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.Common;
using BRARIVIA.Platform.Settings.Connectors;

internal sealed class ServerItemSynchronizer : IServerSettingsProvider
{
	private readonly SettingsGroup _project;
	private readonly IServerDescriptionProvider _descriptionProvider;

	public ServerItemSynchronizer(SettingsGroup projectSettings, IServerDescriptionProvider serverDescriptionProvider)
	{
		_project = projectSettings.ThrowIfNull(nameof(projectSettings));
		_descriptionProvider = serverDescriptionProvider.ThrowIfNull(nameof(serverDescriptionProvider));
	}

	public IEnumerable<ServerItem> GetServers() 
	{
		var servers = _project.Load(SettingKeys.ServerSettingsKey, () => new List<ServerItem>
		{
			new ServerItem(true) { Type = ServerItemTypes.Gate, Name = Strings.LanNetworkGate, EndPoint = LocalPointsSourcesInfo.GateLocalEndPoint, ConnectionsActive = false },
			new ServerItem(true) { Type = ServerItemTypes.RecorderService, Name = Strings.LocalDataFeed, EndPoint = LocalPointsSourcesInfo.RecorderLocalEndPoint, ConnectionsActive = true }
		});

		return servers.ThrowIfNull(nameof(servers));
	}

	public void SetServers(IEnumerable<ServerItem> servers)
	{
		_project.Save(SettingKeys.ServerSettingsKey, servers.ToList());
	}

	public Task LoadServersAsync()
	{
		// Any exception from ResetServers faults the returned task instead of being thrown to the
		// caller.
		return Task.Run(ResetServers);
	}

	public void ResetServers()
	{
		var list = _descriptionProvider.ServerDescriptions
									   .Where(item => item.Type == ServerTypes.Auth || item.Type == ServerTypes.Router)
									   .ToList();
		// With no auth or router descriptions the stored list stays untouched, so an empty
		// provider never strips linked entries.
		if (list.Count == 0)
			return;

		var servers = GetServers().ToList();
		// Only entries with a nonzero description id count as linked; entries with a null or 0 id
		// are kept as they are.
		var obsoleteLocalServers = servers
								  .Where(item => item.ServerDescriptionId != null)
								  .Where(item => item.ServerDescriptionId != 0)
								  .ToArray();
		// The matches were copied into an array, so removing items from servers inside this loop
		// does not break the enumeration.
		foreach (var server in obsoleteLocalServers)
		{
			var serverDescription = list.FirstOrDefault(item => item.Id == server.ServerDescriptionId);
			if (serverDescription != null)
			{
				server.EndPoint = serverDescription.EndPoint.ToEndPoint();
				server.Name = serverDescription.Name;
				server.Type = ConvertTypes(serverDescription.Type);
				// Removing the match leaves only unlinked descriptions in list. For example,
				// descriptions 5 and 7 with one entry linked to 5 add one new entry for 7. A
				// second entry linked to 5 then finds nothing and is removed.
				list.Remove(serverDescription);
			}
			else
			{
				servers.Remove(server);
			}
		}

		// Each new entry gets a fresh id in the "N" format, which is 32 hex digits without
		// hyphens.
		servers.AddRange(list.Select(item => new ServerItem
		{
			Id = Guid.NewGuid().ToString("N"),
			Name = item.Name,
			ServerDescriptionId = item.Id,
			EndPoint = item.EndPoint.ToEndPoint(),
			Type = ConvertTypes(item.Type)
		}));
		SetServers(servers);
	}

	private static ServerItemTypes ConvertTypes(ServerTypes type)
	{
		switch (type)
		{
			case ServerTypes.Auth:
				return ServerItemTypes.Auth;
			case ServerTypes.Router:
				return ServerItemTypes.Router;
			default:
				// Only Auth and Router are mapped, which matches the filter in ResetServers, so
				// every other type throws here.
				throw new ArgumentOutOfRangeException(nameof(type), type, null);
		}
	}
}
