namespace Utils.Common.SystemStatistics
{
	// Mended: the first commit's file held only the empty namespace; the interface it is named
	// after is written back here.
	/// <summary>
	/// A statistic record written to an ISystemStatisticsTrace (ClientDataBase and the records
	/// the program makes).
	/// </summary>
	public interface ISystemStatisticData
	{
	}
}
