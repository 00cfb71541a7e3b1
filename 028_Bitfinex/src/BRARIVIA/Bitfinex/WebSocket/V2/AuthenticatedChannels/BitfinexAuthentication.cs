using System.Security.Cryptography;
using System.Text;
using Utils.Common;

namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels
{
    /// <summary>
    /// Builds the authenticated channel's sign-in: the payload "AUTH" and a nonce, signed with the
    /// secret (HMAC-SHA384, lower-case hex).
    /// </summary>
    internal static class BitfinexAuthentication
    {
        public static AuthRequest CreateAuthRequest(string key, string secret)
        {
            var nonce = BitfinexExtensions.GetUnixMilliseconds() * 1000;
            var payload = "AUTH" + nonce;
            using var hmac = new HMACSHA384(Encoding.UTF8.GetBytes(secret));

            return new AuthRequest
            {
                ApiKey = key,
                AuthNonce = nonce,
                AuthPayload = payload,
                AuthSig = hmac.ComputeHash(Encoding.UTF8.GetBytes(payload)).ToHexString().ToLower(),
            };
        }
    }
}
