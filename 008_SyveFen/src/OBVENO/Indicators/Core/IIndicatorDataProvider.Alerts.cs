using System.Windows.Media;

namespace OBVENO.Indicators
{
    /// <summary>
    /// The alerts, apart from the candles so that these load where WPF types are not at hand.
    /// </summary>
    public partial interface IIndicatorDataProvider
    {
        void AddAlert(string name, string instrument, string text, Color borderColor, Color color);
    }
}
