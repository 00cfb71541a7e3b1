using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace BRARIVIA.Rendering.Settings
{
    /// <summary>
    /// A fill as the settings editors show it: one colour, or a gradient from
    /// <see cref="StartColor"/> to <see cref="EndColor"/> when <see cref="UseEndColor"/> is set.
    /// </summary>
    public class BrushSettings : INotifyPropertyChanged
    {
        private System.Windows.Media.Color startColor = System.Windows.Media.Colors.Black;
        private System.Windows.Media.Color endColor = System.Windows.Media.Colors.Black;
        private bool useEndColor;

        public event PropertyChangedEventHandler PropertyChanged;

        public System.Windows.Media.Color StartColor
        {
            get => startColor;
            set => Set(ref startColor, value);
        }

        public System.Windows.Media.Color EndColor
        {
            get => endColor;
            set => Set(ref endColor, value);
        }

        public bool UseEndColor
        {
            get => useEndColor;
            set => Set(ref useEndColor, value);
        }

        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
