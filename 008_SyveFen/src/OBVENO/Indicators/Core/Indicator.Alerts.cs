using System.Windows.Media;

namespace OBVENO.Indicators
{
    public abstract partial class Indicator
    {
        /// <summary>
        /// Raises an alert through the data provider: the sound file, the instrument and the text
        /// shown in the given colours.
        /// </summary>
        protected void AddAlert(string alertFile, string instrument, string message, Color background, Color foreground)
        {
            _dataProvider?.AddAlert(alertFile, instrument, message, background, foreground);
        }
    }
}
