using System;

namespace Utils.Common.SystemStatistics
{
	/// <summary>
	/// One queued statistic record as it is sent: who sent it, what kind it is, when, and the
	/// record itself.
	/// </summary>
	public class SystemStatisticItem
	{
		/// <summary>
		/// The sending program, e.g. its short name.
		/// </summary>
		public string Source { get; set; }

		/// <summary>
		/// The sending program's description (product and version).
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// Set by a trace in debug mode, so the service can keep such items apart.
		/// </summary>
		public bool IsDebug { get; set; }

		public SystemStatisticTypes Type { get; set; }

		public DateTimeOffset Time { get; set; }

		/// <summary>
		/// Serialized as its runtime type.
		/// </summary>
		public ISystemStatisticData Data { get; set; }
	}
}
