using System.Windows.Input;

namespace BRARIVIA.Docking.Behaviors;

/// <summary>
/// Команды для панелей
/// </summary>
public static class PanelCommands
{
    /// <summary>
    /// Clone is a RoutedUICommand and can carry display text, while Settings is a plain
    /// RoutedCommand; handlers come from command bindings elsewhere.
    /// </summary>
    private static readonly RoutedCommand clone = new RoutedUICommand();
    private static readonly RoutedCommand settings = new RoutedCommand();

    /// <summary>
    /// Клонировать выдеденную панель
    /// </summary>
    public static RoutedCommand Clone => clone;
    /// <summary>
    /// Показать окно свойств выделенной панели
    /// </summary>
    public static RoutedCommand Settings => settings;
}
