using System.Windows.Media;

namespace SyveFen
{
    /// <summary>
    /// The tape's colours and font as its view reads them; the tape settings tell it of a change
    /// under these names.
    /// </summary>
    public class TapeCSettings
    {
        public Color Bgcolor { get; set; }

        public Color LowQuairColor { get; set; }

        public Color UpQuairColor { get; set; }

        public double Fontsize { get; set; }
    }
}
