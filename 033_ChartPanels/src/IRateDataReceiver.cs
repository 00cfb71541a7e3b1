using BRARIVIA.SystemStatistics.Models;

/// <summary>
/// A page of the rating wizard that fills in its part of the rating sent.
/// </summary>
internal interface IRateDataReceiver
{
	void ApplyRateData(PlatformRateData data);
}
