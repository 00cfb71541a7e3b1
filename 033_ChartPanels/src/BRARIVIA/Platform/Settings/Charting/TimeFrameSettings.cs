/*
 * Holds the time-frame settings as one string stored under SettingsKey.
 */
namespace BRARIVIA.Platform.Settings.Charting
{
    public class TimeFrameSettings
    {
        public const string SettingsKey = "TimeFrame";

        public string Settings { get; set; }
    }
}
