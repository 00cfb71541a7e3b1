/*
 * Obtains dxFeed credentials from a license token service and defines a search event that carries
 * a security filter. RmAuthenticator.GetToken serialises a LoginRequest2 (login plus SHA-256 of
 * the password) to JSON and POSTs it to the configured auth server. It reads the reply into an
 * AuthResponse and builds a RemoteTokenAuthenticator from the returned dxFeed credentials, whose
 * token it returns. The auth server URL must be set before GetToken, since it goes straight to
 * WebRequest.Create. A successful call may also replace the connector's DataEndPoint.
 */
using System.IO;
using System.Net;
using OBVENO.DataFeedsCore;
using BRARIVIA.DxFeed;
using Utils.Common;
using Utils.Common.Logging;
using Utils.Common.Network;
using Utils.Common.Serialization;

// ReSharper disable StringLiteralTypo

/// <summary>Search request for securities matching a filter</summary>
internal sealed class SearchRequest : MarketEventBase
{
    /// <summary>The security filter</summary>
    private readonly SecurityFilter filter;

    /// <summary>Constructor</summary>
    /// <param name="filter">The security filter of the request</param>
    public SearchRequest(SecurityFilter filter)
    {
        // A null filter is rejected here, so GetFilter never returns null.
        this.filter = filter ?? throw new ArgumentNullException(nameof(filter));
    }

    /// <summary>Get the security filter</summary>
    /// <returns>The security filter</returns>
    public SecurityFilter GetFilter() => this.filter;

    /// <summary>Clone</summary>
    /// <returns>Copy object</returns>
    public override object Clone()
    {
        // The clone shares the same SecurityFilter instance, so changes to that filter are seen
        // through both requests.
        SearchRequest result = new SearchRequest(GetFilter());

        return result;
    }

    /// <summary>Get String value</summary>
    /// <returns>String value</returns>
    public override string ToString() => $"EventSource={GetFilter()}";
}

/// <summary>The dxFeed authenticator that obtains the feed credentials from the license token service</summary>
internal sealed class RmAuthenticator : IDxFeedAuthenticator
{
    #region Private members

    /// <summary>The dxFeed connector reference</summary>
    private readonly DxFeedConnector dxFeedConnector;

    /// <summary>The authentication server url</summary>
    private string? authServer;

    /// <summary>The login</summary>
    private string? login;

    /// <summary>The password</summary>
    private string? password;

    #endregion

    /// <summary>Constructor</summary>
    /// <param name="dxFeedConnector">The dxFeed connector</param>
    public RmAuthenticator(DxFeedConnector dxFeedConnector)
    {
        // The connector supplies the logging context, is handed to the inner
        // RemoteTokenAuthenticator, and may have its DataEndPoint replaced by GetToken.
        this.dxFeedConnector = dxFeedConnector ??
            throw new ArgumentNullException(nameof(dxFeedConnector));
    }

    #region Public and internal methods

    /// <summary>Returns authentication server url</summary>
    /// <returns>Authentication server url</returns>
    public string? GetAuthServer() => this.authServer;

    /// <summary>Set authentication server url</summary>
    /// <param name="value">The value</param>
    public void SetAuthServer(string? value) => authServer = value;

    /// <summary>Returns login</summary>
    /// <returns>Login</returns>
    public string? GetLogin() => this.login;

    /// <summary>Set login</summary>
    /// <param name="value">The value</param>
    public void SetLogin(string? value) => login = value;

    /// <summary>Returns password</summary>
    /// <returns>Password</returns>
    public string? GetPassword() => this.password;

    /// <summary>Set password</summary>
    /// <param name="value">The value</param>
    public void SetPassword(string? value) => password = value;

    /// <summary>Gets the security token</summary>
    /// <returns>The security token</returns>
    public (string, ICollection<string>?) GetToken()
    {
        NewtonsoftJsonSerializer jsonConverter = new NewtonsoftJsonSerializer();
        // Only the SHA-256 hash produced by the GetSha256 extension goes into the request, not the
        // stored password itself.
        LoginRequest2 request = new LoginRequest2
        {
            Login = GetLogin(),
            PasswordSha256 = GetPassword().GetSha256()
        };

        var requestData = jsonConverter.Serialize(request);
        // The serialised body is passed through Censorer.Censor, keyed on the password hash,
        // before it is logged.
        LoggerHelper.LogDebug(dxFeedConnector, "Official dxFeed token update request {0}, Auth:{1}",
            GetAuthServer(),
            Censorer.Censor(request.PasswordSha256, requestData.GetString()));

        HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(GetAuthServer()!);
        webRequest.Method = "POST";
        // The timeout is 10000 ms, that is 10 seconds, for obtaining the request stream and the
        // response.
        webRequest.Timeout = 10000;
        webRequest.ContentType = "application/json";
        // The body is written and its stream disposed before GetResponse is called, which
        // completes the request.
        using (var stream = webRequest.GetRequestStream())
        {
            stream.Write(requestData, offset: 0, requestData.Length);
        }

        using var response = webRequest.GetResponse();
        using (var stream = response.GetResponseStream())
        {
            // A missing response stream is reported as an error rather than read.
            if (stream == null)
                throw new InvalidOperationException("Unable to start wrong update token data stream");
            using var streamReader = new StreamReader(stream);
            var responseData = streamReader.ReadToEnd();

            // The text is converted back to bytes for the serializer; the original text is kept
            // for the censored log line.
            var result = jsonConverter.Deserialize<AuthResponse>(responseData.ToBytes());
            // Both the dxFeed password and, when present, the bearer token pass through
            // Censorer.CensorHalf before the response is logged.
            var censoredResponse = Censorer.CensorHalf(result.DxFeedPassword, responseData);
            if (result.DxFeedBearerToken != null)
                censoredResponse = Censorer.CensorHalf(result.DxFeedBearerToken, censoredResponse);
            LoggerHelper.LogDebug(dxFeedConnector, "Official dxFeed token update response {0}",
                censoredResponse);
            // Only the dxFeed login and password are required; the auth server, data server and
            // bearer token are optional.
            if (result.DxFeedPassword == null || result.DxFeedLogin == null)
                throw new InvalidOperationException("Incorrect update token format");
            RemoteTokenAuthenticator authenticator = new RemoteTokenAuthenticator(dxFeedConnector);
            authenticator.SetServiceUrl(result.DxFeedAuthServer);
            authenticator.SetLogin(result.DxFeedLogin);
            authenticator.SetPassword(result.DxFeedPassword);

            // The bearer token is used as the inner authenticator's origin only when the service
            // returned one.
            if (result.DxFeedBearerToken != null)
                authenticator.SetOrigin(result.DxFeedBearerToken);

            // A returned data server overrides the connector's data endpoint as a side effect of
            // fetching the token.
            if (result.DxFeedDataServer != null)
                dxFeedConnector.DataEndPoint = result.DxFeedDataServer.ToEndPoint();

            // The returned pair comes from the inner authenticator's own GetToken; this class only
            // relays it.
            return authenticator.GetToken();
        }
    }

    #endregion
}

/// <summary>Request for updating license token</summary>
internal sealed class LoginRequest2
{
    /// <summary>
    /// The explicit JSON names fix the request field names sent to the service.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("Login")]
    public string? Login { get; set; }

    [Newtonsoft.Json.JsonProperty("PasswordSha256")]
    public string? PasswordSha256 { get; set; }
}

/// <summary>Deserialization class Response from the update token service</summary>
internal sealed class AuthResponse
{
    /// <summary>
    /// Each response field is optional in the JSON and stays null when the service omits it.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("DxFeedAuthServer")]
    public string? DxFeedAuthServer { get; set; }

    [Newtonsoft.Json.JsonProperty("DxFeedDataServer")]
    public string? DxFeedDataServer { get; set; }

    [Newtonsoft.Json.JsonProperty("DxFeedLogin")]
    public string? DxFeedLogin { get; set; }

    [Newtonsoft.Json.JsonProperty("DxFeedPassword")]
    public string? DxFeedPassword { get; set; }

    [Newtonsoft.Json.JsonProperty("DxFeedBearerToken")]
    public string? DxFeedBearerToken { get; set; }
}

// ReSharper restore StringLiteralTypo
