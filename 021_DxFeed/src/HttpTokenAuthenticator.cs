/*
 * Fetches a DxFeed session token by POSTing a JSON login request to a configurable endpoint.
 * Endpoint, API key, environment, login and password are plain fields set through the setters, and
 * each GetToken call reads their current values. GetToken blocks on SendLoginAsync, throws unless
 * that reports OK, and returns the token with its detail strings. Logged request and response
 * bodies go through Censorer first, using the password and the token.
 */
using System.Net;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using BRARIVIA.DxFeed;
using Utils.Common;
using Utils.Common.Logging;
using Utils.Common.Serialization;


sealed class HttpTokenAuthenticator : IDxFeedAuthenticator
{
    readonly ILoggerSource logger;
    /// <summary>
    /// One client per authenticator, reused for every token request it makes.
    /// </summary>
    readonly HttpClient httpClient = new HttpClient();
    string endpointUrl;
    string apiKey;
    /// <summary>
    /// Sent as the numeric "environment" field of the login request.
    /// </summary>
    int environment;
    string login;
    string password;
    public HttpTokenAuthenticator(ILoggerSource logger)
    {
        if (null == logger)
        {
            throw new ArgumentNullException(nameof(logger));
        }
        this.logger = logger;
    }
    public string GetEndpointUrl()
    {
        return endpointUrl;
    }
    public void SetEndpointUrl(string value)
    {
        this.endpointUrl = value;
    }
    public string GetApiKey()
    {
        return apiKey;
    }
    public void SetApiKey(string value)
    {
        this.apiKey = value;
    }
    public int GetEnvironment()
    {
        return environment;
    }
    public void SetEnvironment(int value)
    {
        this.environment = value;
    }
    public string GetLogin()
    {
        return login;
    }
    public void SetLogin(string value)
    {
        this.login = value;
    }
    public string GetPassword()
    {
        return password;
    }
    public void SetPassword(string value)
    {
        this.password = value;
    }
    public (string, System.Collections.Generic.ICollection<string>) GetToken()
    {
        LoggerHelper.LogInfo(this, "DxFeed auth token request, user={0}", GetLogin());
        // GetAwaiter().GetResult() blocks the calling thread until the HTTP exchange finishes and
        // rethrows any exception from the task directly, not wrapped in an AggregateException.
        var awaiter = SendLoginAsync(GetLogin(), GetPassword()).GetAwaiter();
        System.Net.HttpStatusCode status;
        var result = awaiter.GetResult();
        status = result.Item1;
        // SendLoginAsync maps every success status to OK, so a 201 passes here too. Any failure
        // status throws, and the FAILED response it may carry is dropped.
        if (status != HttpStatusCode.OK)
        {
            throw new InvalidOperationException("Authentication is failed.");
        }
        // Either item may be null if the server's JSON omits "token" or "details"; the string
        // array is returned as the ICollection.
        return (result.Item2.Token, result.Item2.Details);
    }
    async Task<(HttpStatusCode, LoginResponse)> SendLoginAsync(string loginValue, string passwordValue)
    {
        var serializer = new NewtonsoftJsonSerializer();
        // A null endpoint becomes an empty string rather than a null argument to
        // HttpRequestMessage.
        var endpoint = GetEndpointUrl() ?? string.Empty;
        var request = new LoginRequest
        {
            Login = loginValue,
            Password = passwordValue,
            Environment = GetEnvironment()
        };
        var body = serializer.Serialize(request).GetString();
        // Only this censored copy is logged; the raw body with the password is what gets sent.
        var censoredBody = Censorer.Censor(passwordValue, body);
        LoggerHelper.LogDebug(logger, "DxFeed auth request, op={0}, body={1}", endpoint, censoredBody);
        var message = new HttpRequestMessage(HttpMethod.Post, endpoint);
        message.Content = new StringContent(body, Encoding.UTF8, "application/json");
        // The API key travels in the x-login-session header, not in the JSON body.
        message.Headers.Add("x-login-session", GetApiKey());
        var response = await httpClient.SendAsync(message).ConfigureAwait(false);
        var content = await response.Content.ReadAsStringAsync();
        // Logs the response object itself (status and headers), not the body that was just read.
        LoggerHelper.LogDebug(logger, "DxFeed auth response, content={0}", response);
        if (!response.IsSuccessStatusCode)
        {
            LoggerHelper.LogDebug(logger, "DxFeed auth response, content={0}", content);
            // A JSON-object error body gives a null response, while any other text is wrapped as
            // the reason. For example, a plain "Unauthorized" with 401 returns (401, {FAILED,
            // "Unauthorized"}).
            if (content.StartsWith("{") && content.EndsWith("}"))
            {
                return (response.StatusCode, null);
            }
            else
            {
                return (response.StatusCode, new LoginResponse
                {
                    Status = "FAILED",
                    Reason = content
                });
            }
        }
        var loginResponse = serializer.Deserialize<LoginResponse>(content, false);
        // The token is passed to CensorHalf so the logged content is not the raw token.
        LoggerHelper.LogDebug(logger, "DxFeed auth response, content={0}", Censorer.CensorHalf(loginResponse.Token, content));
        return (System.Net.HttpStatusCode.OK, loginResponse);
    }
    /// <summary>
    /// Serialized body always carries withDetails true and version 3 alongside the settable login,
    /// password and environment.
    /// </summary>
    sealed class LoginRequest
    {
        string login;
        string password;
        int environment;
        [Newtonsoft.Json.JsonProperty("login")]
        public string Login
        {
            get
            {
                return login;
            }
            set => this.login = value;
        }
        [Newtonsoft.Json.JsonProperty("password")]
        public string Password
        {
            get
            {
                return password;
            }
            set => this.password = value;
        }
        [Newtonsoft.Json.JsonProperty("withDetails")]
        public bool WithDetails => true;
        [Newtonsoft.Json.JsonProperty("version")]
        public int Version => 3;
        [Newtonsoft.Json.JsonProperty("environment")]
        public int Environment
        {
            get
            {
                return environment;
            }
            set => this.environment = value;
        }
    }
    /// <summary>
    /// The success path reads only Token and Details. Status and Reason are set locally when a
    /// non-JSON error body is wrapped.
    /// </summary>
    sealed class LoginResponse
    {
        string status;
        string reason;
        string token;
        string[] details;
        [Newtonsoft.Json.JsonProperty("status")]
        public string Status
        {
            get
            {
                return status;
            }
            set => this.status = value;
        }
        [Newtonsoft.Json.JsonProperty("reason")]
        public string Reason
        {
            get
            {
                return reason;
            }
            set => this.reason = value;
        }
        [Newtonsoft.Json.JsonProperty("token")]
        public string Token
        {
            get
            {
                return token;
            }
            set => this.token = value;
        }
        [Newtonsoft.Json.JsonProperty("details")]
        public string[] Details
        {
            get
            {
                return details;
            }
            set => this.details = value;
        }
    }
}
