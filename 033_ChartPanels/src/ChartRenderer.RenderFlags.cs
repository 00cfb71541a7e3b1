/*
 * Selects drawable series: only range or value series pass, and while HideValues is set, only
 * those whose DrawAbovePrice equals AboveOnly.
 */
using System;

using OBVENO.Indicators;

#nullable enable

public sealed partial class ChartRenderer
{
	private sealed class RenderFlags
	{
		public bool AboveOnly;
		public bool HideValues;
		public Func<IDataSeries, bool>? SeriesPredicate;

		internal bool IsVisibleSeries(IDataSeries series)
		{
			if (series.DrawAbovePrice == AboveOnly || !HideValues)
				return series is RangeDataSeries || series is ValueDataSeries;

			return false;
		}
	}
}
