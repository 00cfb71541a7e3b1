/*
 * Read-only start and end points, each given as a weekday plus a time of day.
 */
using System;

internal interface IEditableModel
{
	TimeSpan StartTime { get; }

	DayOfWeek StartDay { get; }

	TimeSpan EndTime { get; }

	DayOfWeek EndDay { get; }
}
