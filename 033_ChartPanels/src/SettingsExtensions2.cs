/*
 * Extension helpers for chart settings. Two of them locate template subgroups under the
 * ViewContextSettings group. ApplyChartTemplate copies the scale settings from a template onto
 * chart parameters, and HasChartTemplateChanges compares the same three values using the same
 * rule, so it returns false right after an apply. When the template leaves UseAutoScale null,
 * auto-scale is derived from ChartScale.
 */
using System;
using SyveFen.Chartingg;
using Utils.Common.Settings;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Platform.Settings.Charting;

[PublicAPI]
public static class SettingsExtensions2
{
	public static SettingsGroup GetTemplatesGroup(this SettingsGroup group) => 
		group.GetTemplatesSubGroup(nameof(ViewContextSettings), nameof(ViewContextSettings.CandlesTemplatesSubGroup));

	public static SettingsGroup GetStrategySubGroup(this SettingsGroup group) =>
		group
			.GetSubGroup(nameof(ViewContextSettings))
			.GetSubGroup(nameof(ViewContextSettings.Templates), nameof(ViewContextSettings.StoredCandlesTemplatesSubGroup));

	public static void ApplyChartTemplate(this ChartParameters chart, ChartTemplate source)
	{
		if (chart is null)
			throw new ArgumentNullException(nameof(chart));
		
		if (source is null)
			throw new ArgumentNullException(nameof(source));

		chart.CustomScale = source.ChartScale;
		chart.ScaleByLowerValue = source.ScaleByLowerValue;

		// The explicit template value wins; otherwise a ChartScale of 1 or less enables auto-scale
		// (1 gives true, 2 gives false).
		if (source.UseAutoScale is not null)
			chart.UseAutoScale = source.UseAutoScale.Value;
		else
			chart.UseAutoScale = source.ChartScale <= 1;
	}

	public static bool HasChartTemplateChanges(this ChartParameters chart, ChartTemplate source)
	{
		if (chart is null)
			throw new ArgumentNullException(nameof(chart));
		
		if (source is null)
			throw new ArgumentNullException(nameof(source));

		if (chart.CustomScale != source.ChartScale)
			return true;

		if (chart.ScaleByLowerValue != source.ScaleByLowerValue)
			return true;
		
		if (source.UseAutoScale is not null)
			return chart.UseAutoScale != source.UseAutoScale;
		
		// <= binds tighter than !=, so this compares UseAutoScale with (ChartScale <= 1),
		// mirroring ApplyChartTemplate.
		return chart.UseAutoScale != source.ChartScale <= 1;
	}
}
