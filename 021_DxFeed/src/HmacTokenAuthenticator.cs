/*
 * Builds a dxFeed session token locally instead of requesting one from a service. It encodes the
 * username, an expiration 30 days ahead, the issue time and the scope, signs them with HMAC-SHA256
 * under the secret key, and returns an empty entitlement list. The setters for username, scope and
 * secret key must be called before GetToken, which reads them on every call and builds a fresh
 * token each time.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

using BRARIVIA.DxFeed;

using Utils.Common;
using Utils.Common.Logging;

internal sealed class HmacTokenAuthenticator : IDxFeedAuthenticator
{
    private readonly ILoggerSource _loggerSource;
    private string _username;
    private string _scope;
    private string _secretKey;

    public HmacTokenAuthenticator(ILoggerSource loggerSource)
    {
        _ = loggerSource ?? throw new ArgumentNullException(nameof(loggerSource));
        _loggerSource = loggerSource;
    }

    public string GetUsername()
    {
        return _username;
    }

    public void SetUsername(string username)
    {
        _username = username;
    }

    public string GetScope()
    {
        return _scope;
    }

    public void SetScope(string scope)
    {
        _scope = scope;
    }

    public string GetSecretKey()
    {
        return _secretKey;
    }

    public void SetSecretKey(string secretKey)
    {
        _secretKey = secretKey;
    }

    public (string sessionToken, ICollection<string> entitlements) GetToken()
    {
        // Expiry is fixed at 30 days after the moment of the call.
        var token = CalculateToken(GetUsername(), GetScope(), GetSecretKey(), TimeSpan.FromDays(30));

        // The token is passed through Censorer.CensorHalf before it is logged.
        LoggerHelper.LogInfo(_loggerSource, "Login: {Login}, Scope: {Scope}\nRaw token: {Token}", GetUsername(), GetScope(), Censorer.CensorHalf(token, token));

        var result = (token, Array.Empty<string>());

        return result;
    }

    private static string CalculateToken(string username, string scope, string secretKey, TimeSpan expiration)
    {
        var currentTime = DateTime.UtcNow;
        var expirationTime = currentTime.Add(expiration);

#pragma warning disable CS0618
        var expirationTimeStamp = expirationTime.ToUnixTimestamp();
        var currentTimeStamp = currentTime.ToUnixTimestamp();
#pragma warning restore CS0618

        // Fields are joined in this order: username, expiration stamp, issue stamp, scope. For
        // example, username u and scope s give u:expiry:now:s before encoding.
        var unsecuredToken = $"{username}:{expirationTimeStamp}:{currentTimeStamp}:{scope}";
        var base64Str = ProfileExtensions.ToUrlSafeBase64(unsecuredToken);

        using var hmac = new HMACSHA256(secretKey.ToBytes());
        // The MAC covers the URL-safe Base64 text rather than the raw string, so a verifier must
        // hash the same encoded form; the final token is the Base64 text and the hash joined by a
        // colon.
        var hash = ProfileExtensions.ToUrlSafeBase64(hmac.ComputeHash(base64Str.ToBytes()));

        var token = $"{base64Str}:{hash}";

        return token;
    }
}
