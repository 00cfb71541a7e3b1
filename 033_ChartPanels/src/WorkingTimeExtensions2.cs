/*
 * Maps .NET days of the week to numbers with Sunday as 1, then validates a WorkingTime by
 * comparing those numbers and the times, collecting every failure before returning one combined
 * result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using OBVENO.DataFeedsCore;

internal static class WorkingTimeExtensions2
{
    /// <summary>
    ///     Соотношения констант дней недели .NET и номеров дней (воскресенье — первый день)
    /// </summary>
    private static readonly Dictionary<System.DayOfWeek, int> dayNumbers = new()
    {
        { System.DayOfWeek.Sunday, 1 },
        { System.DayOfWeek.Monday, 2 },
        { System.DayOfWeek.Tuesday, 3 },
        { System.DayOfWeek.Wednesday, 4 },
        { System.DayOfWeek.Thursday, 5 },
        { System.DayOfWeek.Friday, 6 },
        { System.DayOfWeek.Saturday, 7 },
    };

    /// <summary>
    ///     Преобразует текущее значения дня недели в число
    /// </summary>
    /// <param name="day">Текущий день недели</param>
    /// <returns>Возвращает номер дня недели или 0, если день неизвестен</returns>
    public static int ToWeekdayNumber(this System.DayOfWeek day)
    {
        // A value outside the seven named days, such as (DayOfWeek)9, misses the table and yields
        // 0.
        if (dayNumbers.TryGetValue(day, out var number))
        {
	        return number;
        }
        return 0;
    }
    public static ValidationResult ValidateWorkingTime(this WorkingTime workingTime)
    {
        var errors = new System.Text.StringBuilder();
        
        // Saturday to Sunday fails here because 7 > 1.
        if (workingTime.StartDay.ToWeekdayNumber() > workingTime.EndDay.ToWeekdayNumber())
        {
	        errors.AppendLine(BRARIVIA.Localization.Strings.StartDayGreaterEndDay);
        }
        
        // Times are compared only when both days match, so Monday 18:00 to Tuesday 09:00 passes.
        if (workingTime.StartTime >= workingTime.EndTime &&
            workingTime.StartDay.ToWeekdayNumber() == workingTime.EndDay.ToWeekdayNumber())
        {
	        errors.AppendLine(BRARIVIA.Localization.Strings.EndTimeLessOrEqualToStartTime);
        }
        
        if (errors.Length > 0)
        {
	        // Trim drops the line break after the last message but keeps the breaks between
	        // messages.
	        return new ValidationResult(errors.ToString().Trim());
        }
        return ValidationResult.Success;
    }
}
