/*
 * Toggleable source of the display name shown for a data feed connector.
 */
using OBVENO.DataFeedsCore;

public interface IConnectorNameProvider : IToggleable
{
	string GetDisplayName(IDataFeedConnector connector);
}
