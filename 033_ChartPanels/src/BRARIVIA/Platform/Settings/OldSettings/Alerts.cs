/*
 * Field-only holders for the position, size and topmost flag of an alert window and of a layouts
 * panel; only the panel also records whether it is visible.
 */
namespace BRARIVIA.Platform.Settings.OldSettings
{
    public class AlertWindowSettings
    {
        public double Left;
        public double Top;
        public double Width;
        public double Height;
        public bool TopMost;
    }

    public class LayoutsPanelSettings
    {
        public bool Visible;
        public double Left;
        public double Top;
        public double Width;
        public double Height;
        public bool Topmost;
    }
}
