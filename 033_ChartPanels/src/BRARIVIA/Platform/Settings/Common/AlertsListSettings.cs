/*
 * Holds the alerts list's grid layout as one string, null until set.
 */
namespace BRARIVIA.Platform.Settings.Common
{
    public class AlertsListSettings
    {
        public string GridLayout { get; set; }
    }
}
