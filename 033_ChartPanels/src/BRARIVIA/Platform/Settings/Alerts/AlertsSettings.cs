/*
 * Holds the alert preferences: whether notifications, sounds and alerts from all layouts are on,
 * plus the settings of the external notifiers. A new instance starts with all three switches on.
 * It also holds one Telegram and one email notifier, both switched off until the user enables and
 * configures them.
 */
using BRARIVIA.Attributes;

namespace BRARIVIA.Platform.Settings.Alerts;

/// <summary>
/// Настройка алертов
/// </summary>
public class AlertsSettings
{
    public const string Key = "Alerts";

    private bool _isEnabled;
    private bool _isEnabledSounds;
    private bool _isReceiveAllLayouts;
    private IAlertNotifierSettings[] _externalNotifiers;

    public AlertsSettings()
    {
        IsEnabledSounds = true;
        IsEnabledNotification = true;
        IsReceiveAllLayouts = true;

        // These defaults exist only on a freshly built instance; assigning ExternalNotifiers
        // replaces the whole array.
        ExternalNotifiers = new IAlertNotifierSettings[]
        {
            new TelegramAlertNotifierSettings { IsEnabled = false },
            new EmailAlertNotifierSettings { IsEnabled = false },
        };
    }

    public bool IsEnabledNotification
    {
        get => _isEnabled;
        set => _isEnabled = value;
    }

    public bool IsEnabledSounds
    {
        get => _isEnabledSounds;
        set => _isEnabledSounds = value;
    }

    public bool IsReceiveAllLayouts
    {
        get => _isReceiveAllLayouts;
        set => _isReceiveAllLayouts = value;
    }

    public IAlertNotifierSettings[] ExternalNotifiers
    {
        get => _externalNotifiers;
        set => _externalNotifiers = value;
    }
}
