namespace Utils.Common.SystemStatistics
{
	/// <summary>
	/// Kind of a statistic record; sent with each item so the service knows how to read its data.
	/// </summary>
	public enum SystemStatisticTypes
	{
		Error,
		OSInformation,
		WorkspaceStatistics,
		UserAction,
		Render,
		Indicator,
		Interview,
		Rating,
		SuggestNewFunction,
		MyTrade,
	}
}
