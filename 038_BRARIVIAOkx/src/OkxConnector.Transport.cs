/*
 * Carries the connector's WebSocket and REST traffic to the exchange and tears the connection down
 * on fatal login replies. ConnectWebSocketAsync parks a completion source per socket in
 * _socketTasks, and MessageSerializer faults that source when a status reply carries one of its
 * listed codes, then starts HandleDisconnect. RestRequestAsync signs private requests,
 * deserializes JSON replies and maps transport failures to timeout, unauthorized or wrapped
 * exceptions. HandleDisconnect moves _connectionStatus through Disconnecting, reports any
 * LastError and stops the sockets.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using OBVENO.DataFeedsCore;
using Newtonsoft.Json;
using BRARIVIA.Okx.WsMessages;
using Utils.Common.Logging;

namespace BRARIVIA.Okx;

public partial class OkxConnector : AsyncConnector<string, string>
{
	private void MessageSerializer(Utils.Common.Network.ObvenoWebSocket sender, WsInfoResponse message)
	{
		// Only the three listed codes pass this switch; any other code is logged and the method
		// returns, so the second switch never sees it.
		switch (message.Code)
		{
		case "60011":
		case "60018":
		case "60009":
			// The pending connect for this socket is removed before it is faulted, so a later
			// reply for the same socket finds nothing to fault.
			if (_socketTasks.TryRemove(sender, out var connectTask))
			{
				connectTask.SetException(new WebException("Connect to websocket error because:" + message.Message));
			}
			break;
		default:
			LogError(sender, "status changed " + message.Code + ", " + message.Message, null);
			return;
		}
		switch (message.Code)
		{
		case "60011":
			LogError(sender, "Incorrect login ApiKey or secretKey!", null);
			// Passing false means the disconnect counts as forced only if the connector was
			// already Working.
			HandleDisconnect(false);
			break;
		case "60009":
			LogError(sender, "Connection closed because Login failed.", null);
			HandleDisconnect(false);
			break;
		case "60018":
			LogError(sender, "This additional API Key login not allowed for this main account API Key!", null);
			HandleDisconnect(false);
			break;
		}
	}

	/// <summary>
	/// The returned task completes only when the completion source in _socketTasks is set; if
	/// MessageSerializer faults it, the WebException surfaces here.
	/// </summary>
	private async Task<Utils.Common.Network.ObvenoWebSocket> ConnectWebSocketAsync(Utils.Common.Network.ObvenoWebSocket currentWebSocket, string url)
	{
		TaskCompletionSource<Utils.Common.Network.ObvenoWebSocket> taskCompletionSource = new TaskCompletionSource<Utils.Common.Network.ObvenoWebSocket>();
		// The source is registered before ConnectAsync starts, so a reply that arrives quickly can
		// still find it.
		_socketTasks.TryAdd(currentWebSocket, taskCompletionSource);
		LoggerHelper.LogInfo(this, "Connecting websocket {0} ...", currentWebSocket.GetHashCode(), url);
		await Task.Factory.StartNew(delegate
		{
			currentWebSocket.ConnectAsync(url);
		});
		return await taskCompletionSource.Task;
	}

	private static (long, string) CreateSignature(string secretKey)
	{
		// Only the timestamp text is signed, e.g. a timestamp of 12345 signs the UTF-8 bytes of
		// "12345" with the secret as HMAC-SHA256 key, and the tuple returns the same timestamp
		// widened to long.
		int timestamp = Utils.Common.DateTimeExtensions.ToUnixTimestamp(DateTime.UtcNow);
		string message = $"{timestamp}";
		byte[] bytes = Encoding.UTF8.GetBytes(message);
		HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secretKey));
		string sign = Convert.ToBase64String(hmac.ComputeHash(bytes));
		return ((long)timestamp, sign);
	}

	private void SendMessage(object message, Utils.Common.Network.ObvenoWebSocket webSocket)
	{
		if (webSocket == null)
		{
			LoggerHelper.LogDebug(this, $"Websocket {message} new message is null");
			return;
		}
		string messageText;
		try
		{
			// Strings are sent unchanged; any other object is serialized to JSON first.
			messageText = ((message as string) ?? JsonConvert.SerializeObject(message));
		}
		catch (Exception exception)
		{
			LoggerHelper.LogError(this, "Exception on serialize websocket response", exception, true);
			return;
		}
		try
		{
			// A message for a disconnected socket is only logged and then dropped, never queued.
			if (!webSocket.IsConnected)
			{
				LoggerHelper.LogDebug(this, "Отправка сообщения при отсутствии подключения " + messageText);
			}
			else
			{
				webSocket.SendAsync(messageText);
			}
		}
		catch (Exception exception)
		{
			LoggerHelper.LogError(this, "Exception in sending heartbeat ping to websocket", exception, true);
		}
	}

	private void LogCommand(Utils.Common.Network.ObvenoWebSocket websocket, string command)
	{
		LoggerHelper.LogDebug(this, $"websocket {websocket?.GetHashCode()}, message {command}");
	}

	private void LogCommand(Utils.Common.Network.ObvenoWebSocket websocket, string command, params object[] args)
	{
		LoggerHelper.LogDebug(this, $"websocket {websocket?.GetHashCode()}, message {command}", args);
	}

	private void LogWarn(Utils.Common.Network.ObvenoWebSocket websocket, string command)
	{
		LoggerHelper.LogInfo(this, $"websocket {websocket?.GetHashCode()}, message {command}");
	}

	private void LogResponse(Utils.Common.Network.ObvenoWebSocket websocket, string content)
	{
		LoggerHelper.LogWarn(this, $"websocket {websocket?.GetHashCode()}, message {content}");
	}

	private void LogError(Utils.Common.Network.ObvenoWebSocket websocket, string content, Exception ex)
	{
		LoggerHelper.LogError(this, $"websocket {websocket?.GetHashCode()}, message {content}", ex, true);
	}

	private bool UpdatePositions(bool isMargin, ISecurityPositionManager securityPositionManager)
	{
		return securityPositionManager.Update(0m, null, null, null, null, null, GetDefaultRisk());
	}

	private async Task<T> RestRequestAsync<T>(bool isPrivate, HttpMethod httpMethod, string url, string content = null)
	{
		// Only private requests go through CreateHttpRequest; public ones carry no added headers
		// apart from the demo flag below.
		HttpRequestMessage request = (isPrivate ? CreateHttpRequest(httpMethod, url, content) : new HttpRequestMessage(httpMethod, url));
		if (ApiSettings.DemoAccount)
		{
			request.Headers.Add("x-simulated-trading", "1");
		}
		if (content != null)
		{
			request.Content = new StringContent(content, Encoding.UTF8, "application/json");
		}
		string requestUri = request.RequestUri.ToString();
		LoggerHelper.LogDebug(this, "Send rest {0} {1}", httpMethod.ToString(), requestUri);
		try
		{
			Stopwatch stopwatch = Stopwatch.StartNew();
			HttpResponseMessage httpResponseMessage = await _httpClient.SendAsync(request).ConfigureAwait(continueOnCapturedContext: false);
			stopwatch.Stop();
			// A 401 is thrown before the body is read, and the catch further down rethrows it
			// unwrapped so callers can tell it apart.
			if (httpResponseMessage.StatusCode == HttpStatusCode.Unauthorized)
			{
				throw new UnauthorizedAccessException();
			}
			string responseText = await httpResponseMessage.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
			LoggerHelper.LogDebug(this, "Response from RestRequestAsync {0} {1}", httpMethod.ToString(), requestUri, responseText, stopwatch.ElapsedMilliseconds);
			T result = JsonConvert.DeserializeObject<T>(responseText);
			LoggerHelper.LogDebug(this, "Received raw response {0}", result);
			return result;
		}
		catch (HttpRequestException ex)
		{
			throw new Exception("Http error:" + ex.Message, ex);
		}
		catch (TaskCanceledException ex)
		{
			// HttpClient reports its own timeout as a cancelled task, so this maps it to
			// TimeoutException.
			throw new TimeoutException(ex.Message, ex);
		}
		catch (UnauthorizedAccessException)
		{
			throw;
		}
		catch (Exception ex)
		{
			// This catch also wraps JSON deserialization failures, adding the method and URI to
			// the message.
			throw new Exception($"Failed Rest request {httpMethod}:{requestUri}. Message:{ex.Message}", ex);
		}
	}

	/// <summary>
	/// Because the method is async void, callers cannot await it and its exceptions are not
	/// returned to them.
	/// </summary>
	private async void HandleDisconnect(bool isForced)
	{
		if (_connectionStatus == OkxConnectionStatus.Offline)
		{
			return;
		}
		// The non-short-circuit | evaluates both sides; for example status Working with isForced
		// false gives true, while status Disconnecting with isForced false gives false.
		bool wasForced = _connectionStatus == OkxConnectionStatus.Working | isForced;
		_connectionStatus = OkxConnectionStatus.Disconnecting;
		await SwitchToConnectorThreadAsync();
		// With a stored error the status goes straight to Offline and the error is raised once and
		// cleared, before the sockets are stopped.
		if (LastError != null)
		{
			_connectionStatus = OkxConnectionStatus.Offline;
			RaiseError(LastError);
			LastError = null;
		}
		await StopWebSocketsAsync();
		OnDisconnected(wasForced);
	}
}
