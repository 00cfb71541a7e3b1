/*
 * JSON reply of the authorization endpoint: Status selects the branch in GetToken, Token is the
 * session token, Reason goes into error messages and Details becomes the entitlements.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

internal sealed class TokenResponse
{
    [JsonProperty(PropertyName = "status")]
    public string Status { get; set; }

    [JsonProperty(PropertyName = "reason")]
    public string Reason { get; set; }

    [JsonProperty(PropertyName = "token")]
    public string Token { get; set; }

    [JsonProperty(PropertyName = "details")]
    public List<string> Details { get; set; }
}
