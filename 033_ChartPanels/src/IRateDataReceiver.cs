using BRARIVIA.SystemStatistics.Models;

/// <summary>
/// Wizard page that writes what the user entered into the rating being sent.
/// </summary>
internal interface IRateDataReceiver
{
	void ApplyRateData(PlatformRateData data);
}
