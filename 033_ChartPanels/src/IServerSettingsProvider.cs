/*
 * Reads, replaces, asynchronously loads and resets a list of ServerItem entries.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BRARIVIA.Platform.Settings.Connectors;

internal interface IServerSettingsProvider
{
	IEnumerable<ServerItem> GetServers();

	void SetServers(IEnumerable<ServerItem> p0);

	Task LoadServersAsync();

	void ResetServers();
}
