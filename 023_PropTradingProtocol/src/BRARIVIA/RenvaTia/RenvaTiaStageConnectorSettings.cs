// ReSharper disable once CheckNamespace

namespace BRARIVIA.RenvaTia
{
    using System.ComponentModel;

	using BRARIVIA.Core;

	/// <summary>
	/// Same StringTable argument as RenvaTiaConnectorSettings, but passes 1 instead of 0 as the
	/// first base argument; SettingsTypes also reports Both.
	/// </summary>
	[DisplayName("RenvaTia (stage)")]
	public class RenvaTiaStageConnectorSettings : BaseRenvaTiaConnectorSettings
	{
		public RenvaTiaStageConnectorSettings()
			: base(1, StringTable.bx(1406917113))
		{
		}

		public override ConnectorSettingsTypes SettingsTypes => ConnectorSettingsTypes.Both;
	}
}
