/*
 * Immutable description of an alert: a sound string, a message string, and WPF foreground and
 * background colors. All four are fixed at construction without validation and exposed through
 * read-only properties.
 */
using System.Windows.Media;

namespace SyveFen.TradingModule.Columns
{
    public class ColumnAlertParameter
    {
        private readonly string _sound;
        private readonly string _message;
        private readonly Color _foreground;
        private readonly Color _background;

        public ColumnAlertParameter(string sound, string message, Color foreground, Color background)
        {
            _sound = sound;
            _message = message;
            _foreground = foreground;
            _background = background;
        }

        public string Sound => _sound;
        public string Message => _message;
        public Color Foreground => _foreground;
        public Color Background => _background;
    }
}
