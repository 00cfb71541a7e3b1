/*
 * Sends signed HTTP requests to the exchange's REST API and fills typed response objects. Execute
 * builds a command and a result, then ProcessCommand runs ExecuteAction, which builds the request.
 * CreatePayload picks the host and URL, and for authenticated V1 calls it stamps a nonce and
 * serializes the command to JSON. The JSON is base64-encoded and signed with one shared
 * HMAC-SHA384 keyed from the secret. LoadResponseData then turns the reply or the failure into a
 * single string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Utils.Common;
using Utils.Common.Logging;

internal sealed class SignedApiClient : IDisposable
{

	#region Fields
	/// <summary>
	/// Created once in the constructor from the secret and used by every request under a lock.
	/// Dispose releases it.
	/// </summary>
	private readonly HMACSHA384 _hmac;
	/// <summary>
	/// Seeded with the current Unix seconds when the client is created.
	/// </summary>
	private readonly IdGenerator _nonceGenerator = new IdGenerator((long)BitfinexExtensions.GetUnixSeconds());
	readonly string _baseUrl;
	private string _apiKey;
	readonly string _secret;
	#endregion


	#region Internal methods
	public SignedApiClient(string baseUrl, string apiKey, string secret)
	{
		if (baseUrl == null)
		{
			throw new ArgumentNullException(nameof(baseUrl));
		}
		if (apiKey == null)
		{
			throw new ArgumentNullException(nameof(apiKey));
		}
		if (secret == null)
		{
			throw new ArgumentNullException(nameof(secret));
		}
		_baseUrl = baseUrl;
		SetApiKey(apiKey);
		_secret = secret;
		// The HMAC key is the UTF-8 bytes of the secret. Changing the key later with SetApiKey
		// does not change what requests are signed with.
		_hmac = new HMACSHA384(Encoding.UTF8.GetBytes(GetApiSecret()));
	}

	private string GetNonce()
	{
		return _nonceGenerator.GetString();
	}

	public string GetBaseUrl()
	{
		return _baseUrl;
	}

	public string GetApiKey()
	{
		return _apiKey;
	}

	public void SetApiKey(string val)
	{
		_apiKey = val;
	}

	public string GetApiSecret()
	{
		return _secret;
	}

	/// <summary>
	/// Both types need parameterless constructors. The command is created empty, so any data it
	/// carries must come from its own constructor.
	/// </summary>
	public TResult Execute<TCommand, TResult>() where TCommand : TypedMessage<TResult>, new()
		where TResult : ResponseData, new()
	{
		var command = new TCommand();
		var result = new TResult();
		ProcessCommand(command, result);
		return result;
	}

	void ProcessCommand(ApiRequestBase command, ResponseData response)
	{
		string error;
		if (ExecuteAction(command, out error))
		{
			// On success the out string holds the response body, not an error, so it becomes the
			// JSON payload.
			response.SetJsonPayload(error);
		}
		else
		{
			response.SetErrorMessage(error);
		}
		// The command's payload is stored on the response whether the call succeeded or failed.
		response.SetRawData(command.Payload);
	}

	bool ExecuteAction(ApiRequestBase command, out string error)
	{
		var request = CreateHttpWebRequest(command);

		LoggerHelper.LogDebug(this, "Sending POST Request to: {0}", new object[] { request.RequestUri });

		if (LoadResponseData(request, out error))
		{
			LoggerHelper.LogDebug(this, "Reading result from webrequest...\r\n{0}", new object[] { error });
			return true;
		}

		LoggerHelper.LogError(this, "Error requesting trading context: \r\n{0}", new object[] { error });
		return false;
	}

	private HttpWebRequest CreateHttpWebRequest(ApiRequestBase command)
	{
		// For V2 commands and unauthenticated V1 commands the payload is empty. Its base64 is then
		// empty too, but it is still signed and sent in the headers.
		var payload = CreatePayload(command, out string url);
		string base64 = Encoding.UTF8.GetBytes(payload).ToBase64(Base64FormattingOptions.None);
		var datas = Encoding.UTF8.GetBytes(base64);
		// The signature must be lowercase hex of the HMAC-SHA384 over those base64 bytes.
		// The HMAC instance is shared by all requests and is not thread-safe.
		string signature;
		lock (_hmac)
			signature = _hmac.ComputeHash(datas).ToHexString().ToLower();

		var request = (HttpWebRequest)WebRequest.Create(url);
		SetRequestHeaders(request, GetApiKey(), base64, signature, command.Verb);

		return request;
	}

	/// <summary>
	/// Returns true with the body, or false with the error-response text from a WebException or the
	/// exception's text otherwise.
	/// </summary>
	private static bool LoadResponseData(WebRequest request, out string data)
	{
		Stream requestBodyStream = null;
		WebResponse webResponse = null;
		StreamReader streamReader = null;
		try
		{
			using (webResponse = request.GetResponse())
			using (requestBodyStream = webResponse.GetResponseStream())
			{
				// A null stream throws here and is caught by the general handler below, so the
				// method returns false.
				if (requestBodyStream is null)
				{
					throw new InvalidOperationException();
				}

				using (streamReader = new StreamReader(requestBodyStream))
				{
					data = streamReader.ReadToEnd();
				}
			}
		}
		catch (WebException webException)
		{
			data = BitfinexExtensions.ReadErrorResponse(webException);
			return false;
		}
		catch (Exception e)
		{
			data = e.ToString();
			return false;
		}

		return true;
	}

	/// <summary>
	/// The URL is the host plus "/v" and the command's Path, so a Path of "2/tickers" gives
	/// ".../v2/tickers".
	/// </summary>
	private string CreatePayload(ApiRequestBase command, out string url)
	{
		var jsonObject = string.Empty;
		var sb = new StringBuilder();
		var parameters = new Dictionary<string, string>();
		switch (command.Kind)
		{
			case ChannelDescriptor.V1:
				sb.Append("https://api.bitfinex.com");
				sb.Append("/v" + command.Path);
				if (command.RequiresAuth)
				{
					// The nonce is set before serializing, so it is part of the signed JSON.
					command.Nonce = GetNonce();

					jsonObject = JsonConvert.SerializeObject(command);

				}
				else
				{
					command.AddParameters(parameters);
					// Parameters are joined as key=value pairs with "&", so {a:1, b:2} becomes
					// "?a=1&b=2".
					if (parameters.Count > 0)
						sb.AppendFormat("?{0}", string.Join("&", parameters.Select(x => x.Key + "=" + x.Value)));
				}
				break;
			// V2 commands always use the public host and never get a JSON payload or a nonce.
			case ChannelDescriptor.V2:
				sb.Append("https://api-pub.bitfinex.com");
				sb.Append("/v" + command.Path);
				command.AddParameters(parameters);
				if (parameters.Count > 0)
					sb.AppendFormat("?{0}", string.Join("&", parameters.Select(x => x.Key + "=" + x.Value)));
				break;
			default:
				throw new NotSupportedException("ApiVersion." + command.Kind + " is not recognized");
		}
		url = sb.ToString();
		return jsonObject;
	}

	private static void SetRequestHeaders(WebRequest request, string apikey, string payload, string signature, HttpMethod httpMethod)
	{
		request.Headers.Add("X-BFX-APIKEY", apikey);
		request.Headers.Add("X-BFX-PAYLOAD", payload);
		request.Headers.Add("X-BFX-SIGNATURE", signature);
		// Only Post and Get are mapped. Any other verb throws after the headers have already been
		// added.
		switch (httpMethod)
		{
			case HttpMethod.Post:
				request.Method = "POST";
				break;
			case HttpMethod.Get:
				request.Method = "GET";
				break;
			default:
				throw new ArgumentOutOfRangeException(nameof(httpMethod), httpMethod, null);
		}
	}

	#endregion

	#region IDisposable implementation
	public void Dispose()
	{
		_hmac?.Dispose();
	}
	#endregion
}
