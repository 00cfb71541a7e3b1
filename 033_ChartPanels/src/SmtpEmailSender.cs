/*
 * Sends a batch of chart markers as one HTML email over SMTP. It uses the endpoint, credentials
 * and SSL flag set through its accessor methods, plus the From and To addresses. The result is
 * reported through the TaskCompletionSource handed to ProcessCore, which completes when the client
 * raises SendCompleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Security;
using System.Threading.Tasks;
using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Logging;
using Utils.Common.Network;

public sealed class SmtpEmailSender : AsyncProcessorBase
{
	public EndPoint GetEndPoint()
	{
		return endPoint;
	}

	public void SetEndPoint(EndPoint value)
	{
		endPoint = value;
	}

	public string GetUserName()
	{
		return userName;
	}

	public void SetUserName(string value)
	{
		userName = value;
	}

	public SecureString GetPassword()
	{
		return password;
	}

	public void SetPassword(SecureString value)
	{
		password = value;
	}

	public bool GetEnableSsl()
	{
		return enableSsl;
	}

	public void SetEnableSsl(bool value)
	{
		enableSsl = value;
	}

	protected override void ProcessCore(IEnumerable<ChartMarker> notifications, TaskCompletionSource<object> tcs)
	{
		// The endpoint and password must be set before processing, because both are dereferenced
		// here.
		SmtpClient smtpClient = new SmtpClient
		{
			Host = GetEndPoint().GetAddress(),
			Port = GetEndPoint().GetPort(),
			Credentials = new NetworkCredential(GetUserName(), GetPassword().ToSimpleString()),
			EnableSsl = GetEnableSsl()
		};
		smtpClient.SendCompleted += (sender, e) =>
		{
			if (e.Error != null)
			{
				LoggerHelper.LogError(this, "Sending notifications is failed", e.Error, true);
				// A failed send is logged and then faults the task; a successful send completes it
				// with null.
				tcs.SetException(e.Error);
			}
			else
			{
				LoggerHelper.LogDebug(this, "Sending notifications result... SUCCEEDED", Array.Empty<object>());
				tcs.SetResult(null);
			}
		};
		ChartMarker[] markers = notifications.CastToArray();
		// The subject concatenates each instrument in <p> tags with no separator; for example,
		// markers for A and B give "<p>A</p><p>B</p>". The body holds one "time instrument:
		// message" line per marker.
		string subject = markers.Select((ChartMarker notification) => "<p>" + notification.Instrument + "</p>").Join(string.Empty);
		string body = markers.Select((ChartMarker notification) => $"<p>{notification.Time} {notification.Instrument}: {notification.Message}").Join(Environment.NewLine);
		MailMessage message = new MailMessage(From, To)
		{
			Subject = "OBVENO Mail Notification: " + subject,
			Body = body,
			IsBodyHtml = true
		};
		LoggerHelper.LogDebug(this, "Sending notifications on '{0}' using '{1}'...", To, GetEndPoint());
		// The marker array is passed as the send's user token.
		smtpClient.SendAsync(message, markers);
	}

	private EndPoint endPoint;

	private string userName;

	private SecureString password;

	private bool enableSsl;

	public string From { get; set; }

	public string To { get; set; }
}
