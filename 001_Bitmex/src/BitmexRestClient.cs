/*
 * Sends REST commands over HttpWebRequest and can sign them with HMAC-SHA256. Send asks the
 * command for its response object. CreateRequest then gets the path and body from BuildPath, signs
 * the request when the command uses the API key, and writes any JSON body. ReadResponse reads the
 * whole reply as text into ResponseRaw. Failures after the response object is created are logged
 * and stored in ErrorMessage instead of being thrown, and UserData is copied back in every case.
 */
using System.Security.Cryptography;
using System.Text;
using BRARIVIA.Bitmex.Rest.Models;
using Utils.Common;
using Utils.Common.Logging;
using System;
using System.IO;
using System.Net;
using System.Net.Http;

sealed class BitmexRestClient : BaseLoggerSource
{
    private readonly HMACSHA256 _hmac;
    private readonly string _baseUrl;
    private string _apiKey;
    private readonly string _apiSecret;

    public BitmexRestClient( string apiHost,  string apiKey,  string apiSecret)
    {
        if (apiHost == null)
            throw new ArgumentNullException(StringTable.ls(-770916900));
        if (apiKey == null)
            throw new ArgumentNullException(StringTable.ls(-770916911));
        if (apiSecret == null)
            throw new ArgumentNullException(StringTable.ls(-770916918));
        _baseUrl = apiHost;
        SetApiKey(apiKey);
        _apiSecret = apiSecret;
        // The HMAC key comes from the secret once, here, so a later SetApiKey changes only the key
        // header and not the signing key.
        _hmac = new HMACSHA256(Encoding.UTF8.GetBytes(GetApiSecret()));
        base.LoggerName = StringTable.ls(-770916865);
    }

    public string GetBaseUrl()
    {
        return _baseUrl;
    }

    public string GetApiKey()
    {
        return _apiKey;
    }

    public void SetApiKey(string value)
    {
        _apiKey = value;
    }

    public string GetApiSecret()
    {
        return _apiSecret;
    }

    public BaseRestResponse Send( BaseCommand command)
    {
        var baseRestResponse = command.ResponseCreator();
        // The inner catch handles WebException, which GetResponse also raises for HTTP error
        // statuses, and extracts its message. The outer catch takes every other failure, including
        // a null response stream or an error thrown inside the inner catch.
        try {
            try {
                var httpWebRequest = CreateRequest(command, out var json);

                string bodyLogText;
                // Only a non-blank body is added to the debug log line, so GET requests log just
                // the URL.
                if (!json.IsNullOrWhiteSpace())
                    bodyLogText = StringTable.ls(-770917099) + json;
                else
                    bodyLogText = string.Empty;

                ((ILoggerSource) this).LogDebug(StringTable.ls(-770916884),  httpWebRequest.RequestUri,  bodyLogText);

                baseRestResponse.ResponseRaw = ReadResponse(httpWebRequest);
                ((ILoggerSource) this).LogDebug(StringTable.ls(-770917114),  baseRestResponse.ResponseRaw);
            } catch (WebException ex) {
                var text = BitmexConverters.GetErrorMessage(ex);
                ((ILoggerSource) this).LogError(StringTable.ls(-770917070),  text);
                baseRestResponse.ErrorMessage = text;
            }
        } catch (Exception ex) {
            var exceptionText = ex.ToString();
            ((ILoggerSource) this).LogError(StringTable.ls(-770917070),  exceptionText);
            baseRestResponse.ErrorMessage = exceptionText;
        } finally {
            baseRestResponse.UserData = command.UserData;
        }

        return baseRestResponse;
    }

    private static string ReadResponse(HttpWebRequest request)
    {
        using ( WebResponse response = request.GetResponse())
        {
            var stream = response.GetResponseStream();
            using ( stream)
            {
                // A null stream becomes an InvalidOperationException, which Send's outer catch
                // turns into ErrorMessage.
                if (stream == null)
                    throw new InvalidOperationException();

                using ( var textReader = new StreamReader(stream))
                {
                    return textReader.ReadToEnd();
                }
            }
        }
    }

    private HttpWebRequest CreateRequest( BaseCommand command, out string json)
    {
        HttpWebRequest httpWebRequest;

        // The same path string, including any GET query string, is used for the URL and for the
        // signed message, so the two always match.
        var path = BuildPath(command, out json);
        httpWebRequest = (HttpWebRequest)WebRequest.Create(StringTable.ls(-770917035) + GetBaseUrl() + path);
        httpWebRequest.Method = command.HttpMethod.Method;

        if ( command.UseApiKey) {

        string expires = BitmexConverters.NextId().ToInvariantString();

        // The signed message is method, path, expires value and body joined with no separators.
        // For a GET, the body is empty, so the message is just "GET" + path + expires.
        var message = command.HttpMethod.Method + path + expires + json;
        // The signature is sent as lowercase hex.
        // The HMAC instance is shared by all requests and is not thread-safe.
        string str;
        // The HMAC instance is shared by every request on this client, so hashing happens under a
        // lock on it.
        lock (_hmac)
            str = _hmac.ComputeHash(Encoding.UTF8.GetBytes(message)).ToHexString().ToLower();
        httpWebRequest.Headers.Add(StringTable.ls(-770917046),  expires);
        httpWebRequest.Headers.Add(StringTable.ls(-770916998),  GetApiKey());
        httpWebRequest.Headers.Add(StringTable.ls(-770917016),  str);
        }

        // Headers and ContentType are set before GetRequestStream because HttpWebRequest rejects
        // header changes once the request stream has been opened.
        if (json.IsNullOrWhiteSpace())
            return httpWebRequest;
        httpWebRequest.ContentType = StringTable.ls(-770917228);
        var bytes = Encoding.UTF8.GetBytes(json);
        using ( var requestStream = httpWebRequest.GetRequestStream()) {
        requestStream.Write(bytes, 0, bytes.Length);
        }

        return httpWebRequest;
    }

    private static string BuildPath(BaseCommand command, out string body)
    {
        var parameters = command.RequestParameters;

        var text = StringTable.ls(-770917204) + BitmexConverters.ToVersionString(command.ApiVersion) + StringTable.ls(-770917216) + command.CommandName;
        body = string.Empty;
        // GET puts the parameters in the query string, and only when they are non-blank. Every
        // other method sends them as the body and leaves the path without a query.
        if (command.HttpMethod == HttpMethod.Get) {
            if (!parameters.IsNullOrWhiteSpace())
                text += StringTable.ls(-770917160) + parameters;
        } else {
            body = parameters;
        }

        return text;
    }
}
