namespace BRARIVIA.Controls.Chart.TimeFrameSelector;

/// <summary>
/// Параметры таймфрейма.
/// </summary>
public class TimeFrameParameters
{
    #region Поля

    /// <summary>
    /// Период графика.
    /// </summary>
    private SyveFen.ChartPeriod _period;

    /// <summary>
    /// Параметры периода.
    /// </summary>
    private BaseTimeFrameValue _periodParameters;

    /// <summary>
    /// Необходимо ли загружать кастомное количество дней с данными.
    /// </summary>
    private bool _loadCustomDaysCount;

    /// <summary>
    /// Кастомное количество дней, с которыми необходимо работать.
    /// </summary>
    private int _customDaysCount;

    /// <summary>
    /// Кастомная дата конца зазгрузки.
    /// </summary>
    private DateTime _customEndDate = DateTime.Now;

    /// <summary>
    /// Необходимо ли загружать до кастомной даты конца.
    /// </summary>
    private bool _loadCustomEndDate;
    #endregion

    #region Свойства

    /// <summary>
    /// Период графика.
    /// </summary>
    public SyveFen.ChartPeriod Period { get => _period; set => _period = value; }

    /// <summary>
    /// Параметры периода.
    /// </summary>
    public BaseTimeFrameValue PeriodParameters { get => _periodParameters; set => _periodParameters = value; }

    /// <summary>
    /// Необходимо ли загружать кастомное количество дней с данными.
    /// </summary>
    public bool LoadCustomDaysCount { get => _loadCustomDaysCount; set => _loadCustomDaysCount = value; }

    /// <summary>
    /// Кастомное количество дней, с которыми необходимо работать.
    /// </summary>
    public int CustomDaysCount { get => _customDaysCount; set => _customDaysCount = value; }

    /// <summary>
    /// Необходимо ли загружать до кастомной даты конца.
    /// </summary>
    public bool LoadCustomEndDate { get => _loadCustomEndDate; set => _loadCustomEndDate = value; }

    /// <summary>
    /// Кастомная дата конца зазгрузки.
    /// </summary>
    public DateTime CustomEndDate
    {
        get => _customEndDate;
        set
        {
            // Values in year 1999 or earlier are silently ignored and the previous date is kept,
            // so default(DateTime) from an unset picker never overwrites the current end date.
            if (value.Year > 1999)
            {
                _customEndDate = value;
            }
        }
    }
    #endregion

    #region Методы

    /// <summary>
    /// Клонирование.
    /// </summary>
    public TimeFrameParameters Clone()
    {
        // MemberwiseClone copies the value fields and the DateTime, but PeriodParameters would
        // still be shared with the source object.
        var result = (TimeFrameParameters)MemberwiseClone();
        // PeriodParameters is cloned separately so the copy does not share it; this throws if
        // PeriodParameters is null.
        result.PeriodParameters = result.PeriodParameters.Clone();
        return result;
    }
    #endregion
}
