using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using BRARIVIA.Rendering.Tools;

namespace BRARIVIA.Rendering.Settings
{
    /// <summary>
    /// A pen as the settings editors show it; <see cref="RenderObject"/> is the pen the render
    /// contexts draw with, made anew when a setting changes (which is then reported as a change of all properties).
    /// </summary>
    public class PenSettings : INotifyPropertyChanged
    {
        private System.Windows.Media.Color color = System.Windows.Media.Colors.Black;
        private int width = 1;
        private DashStyle dashStyle = DashStyle.Solid;
        private float[] customDashStyleArray;
        private RenderPen renderObject;

        public event PropertyChangedEventHandler PropertyChanged;

        public System.Windows.Media.Color Color
        {
            get => color;
            set => Set(ref color, value);
        }

        public int Width
        {
            get => width;
            set => Set(ref width, value);
        }

        public DashStyle DashStyle
        {
            get => dashStyle;
            set => Set(ref dashStyle, value);
        }

        /// <summary>
        /// Dash and gap lengths for <see cref="System.Drawing.Drawing2D.DashStyle.Custom"/>.
        /// </summary>
        public float[] CustomDashStyleArray
        {
            get => customDashStyleArray;
            set => Set(ref customDashStyleArray, value);
        }

        public RenderPen RenderObject => renderObject ??= new RenderPen(
            System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B), width, dashStyle)
        {
            DashPattern = customDashStyleArray
        };

        /// <summary>
        /// A copy that later edits of this pen leave as it is.
        /// </summary>
        public PenSettings Clone() => new PenSettings
        {
            color = color, width = width, dashStyle = dashStyle, customDashStyleArray = customDashStyleArray
        };

        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            renderObject = null;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            // An empty name: every property, the render pen too, may have changed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }
    }
}
