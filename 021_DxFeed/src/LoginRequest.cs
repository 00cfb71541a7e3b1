/*
 * JSON body that RemoteTokenAuthenticator posts to the authorization endpoint, with WithDetails
 * set to true there.
 */
using Newtonsoft.Json;

internal sealed class LoginRequest
{
    [JsonProperty(PropertyName = "login")]
    public string Login { get; set; }

    [JsonProperty(PropertyName = "password")]
    public string Password { get; set; }

    [JsonProperty(PropertyName = "withDetails")]
    public bool WithDetails { get; set; }
}
