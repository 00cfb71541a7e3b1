/*
 * Applies and saves StatisticsSettings through two separate calls.
 */
using BRARIVIA.Platform.Settings.Common;

internal interface IStatisticsSettingsSink
{
	void ApplyStatisticsSettings(StatisticsSettings p0);

	void SaveStatisticsSettings(StatisticsSettings p0);
}
