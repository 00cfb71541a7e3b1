using System;
using System.Collections.Generic;

/// <summary>
/// Own trades offered for selection: one row per open position, or one per trade range, with the
/// labels shown for their times.
/// </summary>
internal interface ITimeAxisFormatter
{
	string FormatLabel(DateTime time, int index);

	string FormatTooltip(DateTime time, int index);

	IEnumerable<TradeItemViewModel> GetSessions();

	IEnumerable<TradeItemViewModel> GetSessionRanges();
}
