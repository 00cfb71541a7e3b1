using System.Windows.Input;

namespace SyveFen
{
    public static class KeyExtensions
    {
        /// <summary>
        /// The character a key types: letters, digits, space, backspace and the signs of numbers;
        /// other keys give their name.
        /// </summary>
        public static string CharCodeName(this Key key)
        {
            if (key >= Key.A && key <= Key.Z)
                return ((char)('A' + (key - Key.A))).ToString();
            if (key >= Key.D0 && key <= Key.D9)
                return ((char)('0' + (key - Key.D0))).ToString();
            if (key >= Key.NumPad0 && key <= Key.NumPad9)
                return ((char)('0' + (key - Key.NumPad0))).ToString();
            return key switch
            {
                Key.Space => " ",
                Key.Back => "\b",
                Key.OemPeriod or Key.Decimal => ".",
                Key.OemComma => ",",
                Key.OemMinus or Key.Subtract => "-",
                Key.OemPlus or Key.Add => "+",
                _ => key.ToString(),
            };
        }
    }
}
