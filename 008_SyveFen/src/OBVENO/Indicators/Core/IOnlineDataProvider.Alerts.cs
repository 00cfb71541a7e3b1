using System.Windows.Media;

namespace OBVENO.Indicators
{
    /// <summary>
    /// The alerts, apart from the rest so that these load where WPF types are not at hand.
    /// </summary>
    public partial interface IOnlineDataProvider
    {
        void AddAlert(string name, string instrument, string text, Color borderColor, Color color);
    }
}
