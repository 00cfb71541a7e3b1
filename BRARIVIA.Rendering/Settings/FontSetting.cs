using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using BRARIVIA.Rendering.Tools;

namespace BRARIVIA.Rendering.Settings
{
    /// <summary>
    /// A font as the settings editors show it; <see cref="RenderObject"/> is the font the render
    /// contexts draw with, made anew when a setting changes (which is then reported as a change of RenderObject too).
    /// </summary>
    public class FontSetting : INotifyPropertyChanged
    {
        private string fontFamily = "Arial";
        private float size = 8;
        private bool bold, italic, underline, strikeout;
        private RenderFont renderObject;

        public FontSetting()
        {
        }

        public FontSetting(string fontFamily, float size)
        {
            this.fontFamily = fontFamily;
            this.size = size;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string FontFamily { get => fontFamily; set => Set(ref fontFamily, value); }

        /// <summary>
        /// The size in points.
        /// </summary>
        public float Size { get => size; set => Set(ref size, value); }

        public bool Bold { get => bold; set => Set(ref bold, value); }

        public bool Italic { get => italic; set => Set(ref italic, value); }

        public bool Underline { get => underline; set => Set(ref underline, value); }

        public bool Strikeout { get => strikeout; set => Set(ref strikeout, value); }

        public FontStyle Style =>
            (bold ? FontStyle.Bold : 0) | (italic ? FontStyle.Italic : 0) | (underline ? FontStyle.Underline : 0) | (strikeout ? FontStyle.Strikeout : 0);

        public RenderFont RenderObject => renderObject ??= new RenderFont(fontFamily, size, Style);

        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            renderObject = null;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(RenderObject)));
        }
    }
}
