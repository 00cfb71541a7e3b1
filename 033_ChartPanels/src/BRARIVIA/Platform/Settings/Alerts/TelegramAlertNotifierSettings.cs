/*
 * Holds the Telegram chat ID for alert delivery and hands it to a ReportSender as its report name
 * when settings are applied. The display name, description and help link come from the class
 * attributes, which the base constructor reads.
 */
using System.ComponentModel;
using BRARIVIA.Attributes;
using Strings = BRARIVIA.Localization.Strings;
using DC = System.ComponentModel.DataAnnotations;

namespace BRARIVIA.Platform.Settings.Alerts;

[DisplayName("Telegram")]
[Description("To receive alerts in Telegram, you need to enter a ChatID. The ChatID can be obtained directly from the bot")]
[HelpLink("http://t.me/example_alerts_bot", "(t.me/example_alerts_bot)")]
public class TelegramAlertNotifierSettings : BaseAlertNotifierSettings<ReportSender>
{
    private string _chatID;

    [DC.Display(ResourceType = typeof(Strings), Order = 10, Name = "TelegramChatId", Description = "TelegramChatIdDescription")]
    [DC.Required]
    public string ChatId
    {
        get => _chatID;
        set => _chatID = value;
    }

    protected override void OnApplySettings(ReportSender notifier)
    {
        notifier.SetReportName(ChatId);
    }
}
