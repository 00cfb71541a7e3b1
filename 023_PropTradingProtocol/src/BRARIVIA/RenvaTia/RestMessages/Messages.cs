/*
 * Newtonsoft.Json data types for the authentication exchange: AuthRequest is serialized with
 * credentials and environment, and AuthResponse receives status, reason, token, details and
 * ws_base.
 */
using Newtonsoft.Json;

namespace BRARIVIA.RenvaTia.RestMessages
{
    public class AuthRequest
    {
        [JsonProperty("login")]
        public string Login { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        /// <summary>
        /// WithDetails and Version are getter-only constants, so every request serializes them as
        /// true and 3, and callers cannot change them.
        /// </summary>
        [JsonProperty("withDetails")]
        public bool WithDetails => true;

        [JsonProperty("version")] public int Version => 3;

        [JsonProperty("environment")]
        public int Environment { get; set; }
    }

    public class AuthResponse
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("reason")]
        public string Reason { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("details")] public string[] Details { get; set; }

        [JsonProperty("ws_base")] public string WsBase { get; set; }
    }
}
