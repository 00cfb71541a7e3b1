/*
 * Holds the SMTP details for sending alerts by email and copies them onto an SmtpEmailSender when
 * the base class applies settings. The displayed, required fields are the endpoint, login,
 * password, sender and recipient; SSL is an optional switch. A hidden SmtpServer string accepts a
 * plain host value and turns it into the endpoint.
 */
using System.ComponentModel;
using System.Net;
using System.Security;
using BRARIVIA.Attributes;
using Utils.Common.Network;
using DC = System.ComponentModel.DataAnnotations;
using Strings = BRARIVIA.Localization.Strings;

namespace BRARIVIA.Platform.Settings.Alerts;

[DisplayName("Email")]
[Description("To receive alerts by email, you need to enter SMTP server settings.")]
public class EmailAlertNotifierSettings : BaseAlertNotifierSettings<SmtpEmailSender>
{
    private string _smtpServer;
    private EndPoint _smtpEndPoint;
    private string _smtpLogin;
    private SecureString _smtpPassword;
    private bool _enableSsl;
    private string _from;
    private string _to;

    [DC.Display(ResourceType = typeof(Strings), Order = 10, Name = "EmailSmtpServer", Description = "EmailSmtpServerDescription")]
    [DC.Required]
    public EndPoint SmtpEndPoint
    {
        get => _smtpEndPoint;
        set => _smtpEndPoint = value;
    }

    [DC.Display(ResourceType = typeof(Strings), Order = 20, Name = "EmailSmtpLogin", Description = "EmailSmtpLoginDescription")]
    [DC.Required]
    public string SmtpLogin
    {
        get => _smtpLogin;
        set => _smtpLogin = value;
    }

    [DC.Display(ResourceType = typeof(Strings), Order = 30, Name = "EmailSmtpPassword", Description = "EmailSmtpPasswordDescription")]
    [DC.Required]
    public SecureString SmtpPassword
    {
        get => _smtpPassword;
        set => _smtpPassword = value;
    }

    [DC.Display(ResourceType = typeof(Strings), Order = 35, Name = "EnableSsl", Description = "EnableSsl")]
    public bool EnableSsl
    {
        get => _enableSsl;
        set => _enableSsl = value;
    }

    [DC.Display(ResourceType = typeof(Strings), Order = 40, Name = "EmailFrom", Description = "EmailFromDescription")]
    [DC.Required]
    public string From
    {
        get => _from;
        set => _from = value;
    }

    [DC.Display(ResourceType = typeof(Strings), Order = 50, Name = "EmailTo", Description = "EmailToDescription")]
    [DC.Required]
    public string To
    {
        get => _to;
        set => _to = value;
    }

    [Browsable(false)]
    public string SmtpServer
    {
        get => _smtpServer;
        set
        {
            _smtpServer = value;
            // A value is converted only when no endpoint exists yet. An existing SmtpEndPoint
            // takes precedence, and a null value is simply stored.
            if (SmtpEndPoint is not null || _smtpServer is null)
                return;

            // A host without a colon gets port 465 appended, so "smtp.host" becomes
            // "smtp.host:465", while "smtp.host:587" is parsed as given.
            SmtpEndPoint = _smtpServer.Contains(':')
                ? _smtpServer.ToEndPoint()
                : (_smtpServer + ":465").ToEndPoint();
            // Once the value is converted, the raw string is cleared, so the getter returns null
            // and only SmtpEndPoint carries the server.
            _smtpServer = null;
        }
    }

    /// <summary>
    /// Runs after the base has set the logger name and enabled flag, and passes each SMTP field to
    /// the sender as it stands, including values the user left unset.
    /// </summary>
    protected override void OnApplySettings(SmtpEmailSender notifier)
    {
        notifier.SetEndPoint(SmtpEndPoint);
        notifier.SetUserName(SmtpLogin);
        notifier.SetPassword(SmtpPassword);
        notifier.SetEnableSsl(EnableSsl);
        notifier.From = From;
        notifier.To = To;
    }
}
