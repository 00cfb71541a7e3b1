using System.Collections.Generic;

namespace Utils.Common.SystemStatistics
{
	/// <summary>
	/// Delivers a batch of statistic items to the statistics service.
	/// </summary>
	public interface ISystemStatisticsTransport
	{
		/// <summary>
		/// True when the service took the batch; false leaves it to the caller to try again.
		/// </summary>
		bool TrySend(IEnumerable<SystemStatisticItem> items);
	}
}
