/*
 * Exposes a notifier's display text, its link, an enabled flag, and Create, which builds its
 * IEnableableLogger.
 */
namespace BRARIVIA.Platform.Settings.Alerts
{
    public interface IAlertNotifierSettings
    {
        string Name { get; }

        string Description { get; }

        string Url { get; }

        string UrlText { get; }

        bool IsEnabled { get; }

        IEnableableLogger Create();
    }
}
