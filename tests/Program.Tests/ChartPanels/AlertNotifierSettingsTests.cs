using System;
using System.Net;
using BRARIVIA.Platform.Settings.Alerts;
using Xunit;

namespace Program.Tests.ChartPanels
{
    // The alerts' e-mail channel (033's EmailAlertNotifierSettings): its settings make the sender
    // that external alerts go through.
    public class AlertNotifierSettingsTests
    {
        [Fact]
        public void Email_settings_make_a_sender_for_the_server_with_the_default_port()
        {
            var settings = new EmailAlertNotifierSettings { IsEnabled = true, SmtpServer = "smtp.example.org", From = "a@example.org", To = "b@example.org" };

            var sender = Assert.IsType<SmtpEmailSender>(settings.Create());

            Assert.Equal(new DnsEndPoint("smtp.example.org", 465), sender.GetEndPoint());
            Assert.Equal(("a@example.org", "b@example.org", true), (sender.From, sender.To, sender.IsEnabled));
            Assert.Throws<InvalidOperationException>(() => settings.ApplySettings(new ReportSender()));
        }
    }
}
