namespace Utils.Common.SystemStatistics
{
	/// <summary>
	/// A statistic record written to an ISystemStatisticsTrace (ClientDataBase and the records
	/// the program makes).
	/// </summary>
	public interface ISystemStatisticData
	{
	}
}
