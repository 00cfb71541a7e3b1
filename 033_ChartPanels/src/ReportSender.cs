/*
 * Sends chart markers as a single text message in the query string of an HTTP GET request, with
 * the report name as a second parameter. The request is not awaited: ProcessCore returns at once,
 * and a continuation completes the given TaskCompletionSource with a result, a cancellation or the
 * errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Logging;

/// <summary>
/// Клиент для работы с серверной частью рекомендаций.
/// </summary>
public sealed class ReportSender : AsyncProcessorBase
{
	private string reportName;

	/// <summary>
	/// Получить название отчёта.
	/// </summary>
	public string GetReportName()
	{
		return reportName;
	}

	/// <summary>
	/// Задать название отчёта.
	/// </summary>
	public void SetReportName(string name)
	{
		reportName = name;
	}

	/// <inheritdoc />
	protected override void ProcessCore(IEnumerable<ChartMarker> events, TaskCompletionSource<object> completion)
	{
		// Each marker becomes one line holding its time, instrument and message, and the lines are
		// joined with newlines.
		string message = StringExtensions.Join(events.CastToArray().Select(d => $"{EmbeddedStringLoader.Lookup(1805344965)}{d.Time}{EmbeddedStringLoader.Lookup(1805337746)}{d.Instrument}{EmbeddedStringLoader.Lookup(1805355132)}{d.Message}"), Environment.NewLine);
		// The message is HTML-encoded and then URL-escaped before it goes into the query string.
		string param = string.Format(EmbeddedStringLoader.Lookup(1805355176), EmbeddedStringLoader.Lookup(1805355163), Uri.EscapeDataString(GetReportName() ?? string.Empty), Uri.EscapeDataString(message.HtmlEncode() ?? string.Empty));
		var uri = new Uri(@"https://messaging.example/amc/v1/chat/send?" + param);

		this.LogDebug("Отправлен запрос: {0}", uri);
		var httpClient = new HttpClient();
		httpClient.GetAsync(uri).
			ContinueWith(task =>
			{
				// A cancelled request cancels the completion, so callers see a cancellation rather
				// than an error.
				if (task.IsCanceled)
				{
					completion.SetCanceled();
					return;
				}

				if (!task.IsFaulted)
				{
					if (task.Result != null)
						this.LogDebug("Код ответа: {0}", task.Result.StatusCode);

					// Any response counts as success, error status codes included; the status code
					// is only logged.
					completion.SetResult(default);
				}
				else
				{
					this.LogError("Ошибка отправки рекомендаций на сервер.", task.Exception, true);

					// The inner exceptions are passed on, so the completion's fault holds the
					// original errors rather than the wrapping AggregateException.
					if (task.Exception != null)
						completion.SetException(task.Exception.InnerExceptions);
					else
						completion.SetException(new Exception("Неизвестная ошибка."));
				}
			});
	}
}
