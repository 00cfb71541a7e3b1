/*
 * Copies a connector's settings into an object whose JSON names are fixed by the attributes, ready
 * to be used as event properties.
 */
using Newtonsoft.Json;
using BRARIVIA.Core;

namespace BRARIVIA.SystemStatistics.Amplitude
{
	public class ConnectorPropertiesDto
	{
		public ConnectorPropertiesDto(IConnectorSettings connectorSettings)
		{
			Type = connectorSettings.Type;
			Name = connectorSettings.Name;
			IsMarketDataEnabled = connectorSettings.IsMarketDataEnabled;
			IsAutoConnectEnabled = connectorSettings.IsAutoConnectEnabled;
			// The settings' demo flag is emitted under the is_testnet name.
			IsTestnet = connectorSettings.IsDemo;
		}

		[JsonProperty("connector_type")]
		public string Type { get; set; }

		[JsonProperty("connector_name")]
		public string Name { get; set; }

		[JsonProperty("is_testnet")]
		public bool? IsTestnet { get; set; }

		[JsonProperty("is_market_data_enabled")]
		public bool IsMarketDataEnabled { get; set; }

		[JsonProperty("is_auto_connect_enabled")]
		public bool IsAutoConnectEnabled { get; set; }

		/// <summary>
		/// The constructor never sets this, so it is false unless a caller assigns it.
		/// </summary>
		[JsonProperty("from_wizard")]
		public bool FromWizard { get; set; }
	}
}
