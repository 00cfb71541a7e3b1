/*
 * Base for the settings of a single alert notifier. It reads the display name, description and
 * help link from attributes on the concrete settings type once, in the constructor, and exposes
 * them as read-only values excluded from JSON. Create asks the subclass for a new logger, then
 * runs ApplySettings on it, which copies the name and enabled flag before the subclass writes its
 * own fields.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using BRARIVIA.Attributes;
using Utils.Common;
using DC = System.ComponentModel.DataAnnotations;
using Extensions = BRARIVIA.Attributes.Extensions;
using Strings = BRARIVIA.Localization.Strings;

namespace BRARIVIA.Platform.Settings.Alerts;

public abstract class BaseAlertNotifierSettings : IAlertNotifierSettings
{
    private readonly string displayName;
    private readonly string description;
    private readonly string helpLink;
    private readonly string helpLinkText;
    private bool isEnabled;

    protected abstract IEnableableLogger OnCreateNotifier();

    protected abstract void OnApplySettings(IEnableableLogger notifier);

    protected BaseAlertNotifierSettings()
    {
        // GetType returns the most derived type, so each subclass's own attributes are read, such
        // as the Telegram class's DisplayName and HelpLink.
        var type = GetType();
        displayName = type.GetDisplayName();
        description = type.GetDescription();
        helpLink = Extensions.GetHelpLink(type);
        helpLinkText = Extensions.GetHelpLinkText(type);
    }

    [Browsable(false), JsonIgnore]
    public string Name => displayName;

    [Browsable(false), JsonIgnore]
    public string Description => description;

    [Browsable(false), JsonIgnore]
    public string Url => helpLink;

    [Browsable(false), JsonIgnore]
    public string UrlText => helpLinkText;

    [DC.Display(ResourceType = typeof(Strings), Order = 0, Name = "Enabled")]
    public bool IsEnabled
    {
        get => isEnabled;
        set => isEnabled = value;
    }

    public IEnableableLogger Create()
    {
        var result = OnCreateNotifier();

        ApplySettings(result);

        return result;
    }

    public void ApplySettings(IEnableableLogger notifier)
    {
        if (notifier is null)
            throw new ArgumentNullException(nameof(notifier));

        // Name and IsEnabled are set before the subclass hook, so every notifier gets them even
        // when the override sets nothing else.
        notifier.LoggerName = Name;
        notifier.IsEnabled = IsEnabled;
        OnApplySettings(notifier);
    }
}
