using System;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace BRARIVIA.Okx.WsMessages.Requests;

/// <summary>
/// The argument of the private stream's login: the key, the passphrase and the signed time.
/// </summary>
public class OkxLogin
{
    [JsonProperty("apiKey")]
    public string ApiKey { get; set; }

    [JsonProperty("passphrase")]
    public string Passphrase { get; set; }

    [JsonProperty("timestamp")]
    public string Timestamp { get; set; }

    [JsonProperty("sign")]
    public string Sign { get; set; }

    /// <summary>
    /// Signs the Unix time in seconds followed by "GET/users/self/verify" with HMAC-SHA256 keyed
    /// by the secret; the signature goes as Base64.
    /// </summary>
    public static OkxLogin Create(string key, string secret, string passphrase)
    {
        var timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
        using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secret));
        var sign = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(timestamp + "GET/users/self/verify")));

        return new OkxLogin { ApiKey = key, Passphrase = passphrase, Timestamp = timestamp, Sign = sign };
    }
}
