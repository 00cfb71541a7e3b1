using System.Windows;

namespace BRARIVIA.Docking.Controls;

/// <summary>
/// Window placement to save and restore. ShowCmd is nullable so an unset value can be told apart
/// from zero.
/// </summary>
public class WindowPlacementInfo
{
    /// <summary>
    /// Позиция окна в свёрнутом состоянии
    /// </summary>
    public Point MinPosition { get; set; }
    /// <summary>
    /// Позиция окна в обычном состоянии
    /// </summary>
    public Rect NormalPosition { get; set; }
    public Point MaxPosition { get; set; }
    public WindowState WindowState { get; set; }
    public int Flags { get; set; }
    public int? ShowCmd { get; set; }
}
