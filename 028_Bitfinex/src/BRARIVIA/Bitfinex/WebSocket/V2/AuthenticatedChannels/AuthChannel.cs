/*
 * Stores an API key and secret exactly as given, with no null checks, and exposes them read-only.
 * Authentificate takes a WebSocket4Net client.
 */
namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels
{
    internal class AuthChannel
    {
        private readonly string apiKey;
        private readonly string secretKey;

        public AuthChannel(string apiKey, string secretKey)
        {
            this.apiKey = apiKey;
            this.secretKey = secretKey;
        }

        public string ApiKey => this.apiKey;
        
        public string SecretKey => this.secretKey;

        public void Authentificate(WebSocket4Net.WebSocket client)
        {

        }


    }
}
