namespace Utils.Common.SystemStatistics
{
	/// <summary>
	/// Where the program writes its statistic records.
	/// </summary>
	public interface ISystemStatisticsTrace
	{
		void Write(SystemStatisticTypes type, ISystemStatisticData data);
	}
}
