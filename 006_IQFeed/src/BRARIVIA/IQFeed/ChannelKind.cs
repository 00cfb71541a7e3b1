namespace BRARIVIA.IQFeed
{
	/// <summary>
	/// The client program's local ports the connector opens a line session to (GetEndpoint maps each to its port).
	/// </summary>
	public enum ChannelKind
	{
		AdminSocket,
		LookupData,
		HistoricalData,
		Level1Data,
		Level2Data
	}
}
