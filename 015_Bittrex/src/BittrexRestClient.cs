using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using BRARIVIA.Bittrex.Rest.Base;
using Newtonsoft.Json;
using Utils.Common.Logging;

/// <summary>
/// Sends a command to the REST API: GET {address}/{version}/{section}/{command}?{parameters}. A
/// command that uses the API key carries the key and a nonce among its parameters and the URI's
/// HMAC-SHA512 (hex, with the secret) in the "apisign" header. The reply is read into the
/// command's response type and carries the command's user data.
/// </summary>
internal sealed class BittrexRestClient : BaseLoggerSource, IDisposable
{
	private readonly string _address;
	private readonly string _apiKey;
	private readonly string _secret;
	private readonly HttpClient _http = new HttpClient();
	private long _nonce = DateTime.UtcNow.Ticks;

	public BittrexRestClient(string address, string apiKey, string secret)
	{
		_address = address.TrimEnd('/');
		_apiKey = apiKey;
		_secret = secret;
	}

	public BaseRestResponse Execute(CommandBase command)
	{
		var parameters = new Dictionary<string, string>();
		if (command.UseApiKey)
		{
			parameters.Add("apikey", _apiKey);
			parameters.Add("nonce", (++_nonce).ToString());
		}

		command.AddAdditionalParameters(parameters);

		var version = command.ApiVersion == ApiVersionKind.Version2 ? "v2.0" : "v1.1";
		var uri = $"{_address}/{version}/{command.Section.ToString().ToLowerInvariant()}/{command.CommandName}";
		if (parameters.Count > 0)
		{
			uri += "?" + string.Join("&", parameters.Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value ?? string.Empty)));
		}

		try
		{
			using var request = new HttpRequestMessage(HttpMethod.Get, uri);
			if (command.UseApiKey)
			{
				request.Headers.Add("apisign", CryptoExtensions.HmacSha512Hex(uri, _secret));
			}

			LoggerHelper.LogDebug(this, "Request {0}", command.CommandName);
			using var response = _http.Send(request);
			var body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
			LoggerHelper.LogDebug(this, "Response {0}: {1}", command.CommandName, body);
			if (!response.IsSuccessStatusCode)
			{
				throw new HttpStatusException((int)response.StatusCode, $"{(int)response.StatusCode} {response.ReasonPhrase}: {body}");
			}

			var result = (BaseRestResponse)JsonConvert.DeserializeObject(body, command.ResponseType);
			if (result != null)
			{
				result.UserData = command.UserData;
			}

			return result;
		}
		catch (Exception e)
		{
			throw new CommandException($"Command {command.CommandName} failed: {e.Message}", command, e);
		}
	}

	public void Dispose() => _http.Dispose();
}

/// <summary>
/// Spaces the REST requests: at most five in any second.
/// </summary>
internal sealed class RequestThrottle
{
	private readonly RateLimiter _limiter = new RateLimiter(5);

	public void Throttle() => _limiter.WaitAsync().GetAwaiter().GetResult();
}

internal static class CryptoExtensions
{
	/// <summary>
	/// The HMAC-SHA512 of the text (UTF-8) with the key, as lower-case hex.
	/// </summary>
	public static string HmacSha512Hex(string text, string key)
	{
		using var hmac = new System.Security.Cryptography.HMACSHA512(System.Text.Encoding.UTF8.GetBytes(key));
		return Convert.ToHexString(hmac.ComputeHash(System.Text.Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
	}
}
