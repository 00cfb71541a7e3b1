using System.Windows.Input;

namespace OBVENO.Indicators
{
    /// <summary>
    /// The key last pressed on the chart.
    /// </summary>
    public interface IKeyboardInfo
    {
        KeyEventArgs PressedKey { get; }
    }
}
