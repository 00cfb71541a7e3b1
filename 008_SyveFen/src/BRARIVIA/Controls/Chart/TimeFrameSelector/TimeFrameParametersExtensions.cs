namespace BRARIVIA.Controls.Chart.TimeFrameSelector;

/// <summary>
/// Методы расширения для параметров таймфрейма.
/// </summary>
public static class TimeFrameParametersExtensions
{
    #region Методы

    /// <summary>
    /// Получить заголовок.
    /// </summary>
    public static string GetTimeFrameTitle(this TimeFrameParameters timeFrame)
    {
        // The converter is only used by the default branch, but it is created on every call.
        var conv = new SyveFen.EnumTypeConverter(typeof(SyveFen.ChartPeriod));
        switch (timeFrame.Period)
        {
            // The zero value of ChartPeriod, RangeUS and ReversalX show the period parameters' own
            // ToString text.
            case default(SyveFen.ChartPeriod):
                return $"{timeFrame.PeriodParameters}";
            case SyveFen.ChartPeriod.RangeUS:
                return $"{timeFrame.PeriodParameters}";
            case SyveFen.ChartPeriod.ReversalX:
                return $"{timeFrame.PeriodParameters}";
            case SyveFen.ChartPeriod.CalbeVan:
                // The casts assume CalbeVan and the default branch always carry a
                // PeriodTimeFrame; any other type throws InvalidCastException.
                return $"{((PeriodTimeFrame)timeFrame.PeriodParameters).Period} мин";
            case SyveFen.ChartPeriod.CumulativeTrades:
                var cumulative = (CumulativeTradesTimeFrame)timeFrame.PeriodParameters;
                // For example, Minimum 10 and Maximum 50 give "от 10 до 50 контр.".
                return $"от {cumulative.Minimum} до {cumulative.Maximum} контр.";
            default:
                var periodName = conv.GetDisplayName(timeFrame.Period);
                // For example, Period 5 combined with the display name of the enum value gives "5
                // <name>".
                return $"{((PeriodTimeFrame)timeFrame.PeriodParameters).Period} {periodName}";
        }
    }
    #endregion
}
