/*
 * Stores a news window's position, size, topmost flag and layout name, which defaults to "Base".
 */
namespace BRARIVIA.Platform.Settings.OldSettings;

public class NewsWindowSetting
{
    public double Left;
    public double Top;
    public double Width;
    public double Height;
    public bool TopMost;
    public string LayoutName = "Base";
}
