using System.Windows;

namespace BRARIVIA.Controls.Chart.TimeFrameSelector;

/// <summary>
/// Аргументы события смены таймфрейма.
/// </summary>
public class TimeFrameParametersEventArgs : RoutedEventArgs
{
    #region Свойства

    /// <summary>
    /// Таймфрейм.
    /// </summary>
    public TimeFrameParameters Parameters { get; set; }
    #endregion
}
