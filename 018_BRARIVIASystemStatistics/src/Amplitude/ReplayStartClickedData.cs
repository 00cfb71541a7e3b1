using System;

namespace BRARIVIA.SystemStatistics.Amplitude
{
	/// <summary>
	/// Payload of the replay start event: the replay period and the titles of the panels whose
	/// contract takes part in the replay (open) or not (closed).
	/// </summary>
	public record ReplayStartClickedData(DateTime FromDate, DateTime ToDate, string[] OpenPanels, string[] ClosedPanels);
}
