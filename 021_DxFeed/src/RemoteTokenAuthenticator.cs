/*
 * Gets a dxFeed session token by POSTing the login and password as JSON to the service's
 * authorization endpoint and reading back a TokenResponse. GetToken maps the response status: OK
 * with a non-blank token returns the token and its details as entitlements, while UNAUTHORIZED and
 * every other status throw InvalidOperationException. PerformAuthorization turns any exception
 * during the request or parsing into a response with status ERROR and the exception message as its
 * reason, so such failures surface through the default branch. The service URL, login and password
 * must be set first; the origin defaults to DXFeedConfiguration.
 */
using System;
using System.IO;
using System.Net;
using System.Collections.Generic;

using BRARIVIA.DxFeed;

using Utils.Common;
using Utils.Common.Logging;
using Utils.Common.Serialization;

internal sealed class RemoteTokenAuthenticator : IDxFeedAuthenticator
{
    private readonly ILoggerSource _loggerSource;
    private string _serviceUrl;
    private string _login;
    private string _password;
    private string _origin;

    public RemoteTokenAuthenticator(ILoggerSource loggerSource)
    {
        _ = loggerSource ?? throw new ArgumentNullException(nameof(loggerSource));
        _loggerSource = loggerSource;
        SetOrigin("DXFeedConfiguration");
    }

    public string GetServiceUrl()
    {
        return _serviceUrl;
    }

    public void SetServiceUrl(string serviceUrl)
    {
        _serviceUrl = serviceUrl;
    }

    public string GetLogin()
    {
        return _login;
    }

    public void SetLogin(string login)
    {
        _login = login;
    }

    public string GetPassword()
    {
        return _password;
    }

    public void SetPassword(string password)
    {
        _password = password;
    }

    public string GetOrigin()
    {
        return _origin;
    }

    public void SetOrigin(string origin)
    {
        _origin = origin;
    }

    public (string sessionToken, ICollection<string> entitlements) GetToken()
    {
        LoggerHelper.LogInfo(_loggerSource, "Looking for Dxfeed token for login: {Login}", GetLogin());

        var authResult = PerformAuthorization(GetServiceUrl(), GetLogin(), GetPassword());

        // Status is upper-cased before matching, so ok or Ok also count as success.
        switch (authResult.Status.ToUpperInvariant())
        {
            case "UNAUTHORIZED":
                throw new InvalidOperationException("Unexpected connection error");
            case "OK":
                LoggerHelper.LogInfo(this, "Acquired new authorization token for login: {Login}", GetLogin());
                // An OK status alone is not enough; a blank or missing token is still an error.
                if (string.IsNullOrWhiteSpace(authResult.Token))
                    throw new InvalidOperationException($"Authorization error. Token was not found in response");
                return (authResult.Token, authResult.Details);
            default:
                // The reason holds either the server's explanation or the exception message from
                // PerformAuthorization.
                throw new InvalidOperationException($"Authorization error. {authResult.Reason}. Test on https://tools.dxfeed.com/webservice/rest-view.jsp ");
        }
    }

    private TokenResponse PerformAuthorization(string authUrl, string login, string password)
    {
        try
        {
            var serializer = new NewtonsoftJsonSerializer();

            // The endpoint path is appended to the configured service URL, so a base X becomes
            // X/webservice/presentation/authorization.
            var url = $"{authUrl}/webservice/presentation/authorization";

            var authData = new LoginRequest
            {
                Login = login,
                Password = password,
                WithDetails = true
            };

            var binaryData = serializer.Serialize(authData);

            // The password is censored out of the serialized body before it is logged.
            LoggerHelper.LogDebug(_loggerSource, "Authorization POST REQUEST {Url}. Data: {Data}", url, Censorer.Censor(password, binaryData.GetString()));

            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = WebRequestMethods.Http.Post;
            // Timeout is in milliseconds, so GetRequestStream and GetResponse each wait at most 15
            // seconds.
            request.Timeout = 15000;
            request.ContentType = "application/json";
            // ParseUrl supplies the host of the Origin header, which is prefixed with http.
            request.Headers.Add("Origin", $"http://{ParseUrl(url)}");

            using (var dataStream = request.GetRequestStream())
            {
                dataStream.Write(binaryData, 0, binaryData.Length);
            }

            // A non-success HTTP status makes GetResponse throw WebException, which the catch
            // below turns into an ERROR response.
            using var webResponse = (HttpWebResponse)request.GetResponse();
            using var stream = webResponse.GetResponseStream();

            if (stream == null)
                return null;

            using var reader = new StreamReader(stream);
            var data = reader.ReadToEnd();
            var result = serializer.Deserialize<TokenResponse>(data.ToBytes(), null, null);

            LoggerHelper.LogDebug(_loggerSource, "Authorization POST REQUEST result: {Data}", Censorer.CensorHalf(result.Token, data));

            return result;
        }
        catch (Exception e)
        {
            // The exception is logged and not rethrown; GetToken then throws with its message
            // through the default branch.
            LoggerHelper.LogError(this, "Authorization POST REQUEST error", e, true);
            return new TokenResponse { Status = "ERROR", Reason = e.Message };
        }
    }

    /// <summary>
    /// Returns the fixed tools host only when the argument equals that base address exactly,
    /// ignoring case; any other value yields the configured origin.
    /// </summary>
    private string ParseUrl(string url)
    {
        if (url.ToLower() == "https://tools.dxfeed.com")
            return "tools.dxfeed.com";
        return GetOrigin();
    }
}
