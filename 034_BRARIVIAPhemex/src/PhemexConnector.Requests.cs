/*
 * Builds and sends requests on the connector's private WebSocket and provides logging helpers that
 * tag messages with a socket. SendAuth signs an expiry one minute ahead with HMAC-SHA256 through
 * GenerateSignature and sends the user-auth request, while SendHearBeat sends a batch of ping and
 * query requests. Both route through SendRequest, which serializes to JSON and sends only when the
 * socket is non-null and connected. The shared state is _privateSocket, read by SendAuth and
 * SendHearBeat, plus the key and secret exposed by the properties below.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using OBVENO.DataFeedsCore;
using Newtonsoft.Json;
using BRARIVIA.Phemex.WsMessages;
using Utils.Common;
using Utils.Common.Logging;
using Utils.Common.Network;

namespace BRARIVIA.Phemex
{
    public partial class PhemexConnector : AsyncConnector<string, string>
    {
        /// <summary>
        /// ApiKey and ApiSecret must both be set before SendAuth runs, since GenerateSignature
        /// reads them and UTF8Encoding.GetBytes throws on a null string.
        /// </summary>
        public string ApiKey { get => _apiKey; set => _apiKey = value; }
        public string ApiSecret { get => _apiSecret; set => _apiSecret = value; }
        public bool UseTestnet { get => _useTestnet; set => _useTestnet = value; }
        public string PortfolioName { get => _portfolioName; set => _portfolioName = value; }

        private void SendAuth(ObvenoWebSocket socket)
        {
            // Only the current socket held in _privateSocket is authenticated; a stale or different socket is
            // ignored.
            if (socket != _privateSocket)
                return;

            // The server is told the signature expires one minute from now, as Unix seconds.
            var expiry = DateTime.UtcNow.AddMinutes(1).ToUnixTimestamp();
            var signature = GenerateSignature(expiry);

            var request = new WsRequest(1000)
            {
                Method = BRARIVIA.Phemex.WsMessages.Consts.MethodUserAuth,
                Parameters = new object[] { "API_KEY", ApiKey, signature, expiry },
            };

            // Sent on _privateSocket rather than the argument, which the guard above has already shown to be
            // the same instance.
            SendRequest(request, _privateSocket);
        }

        private string GenerateSignature(int expiry)
        {
            // The signed text is the key followed by the expiry in decimal, so key "k" with expiry
            // 60 signs "k60".
            string message = ApiKey + expiry.ToString();
            var encoding = new UTF8Encoding();
            var hmac = new HMACSHA256(encoding.GetBytes(ApiSecret));
            var hash = hmac.ComputeHash(encoding.GetBytes(message));
            // BitConverter gives "AB-CD-…", which becomes "abcd…": 64 lowercase hex characters for
            // the 32-byte hash.
            return BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
        }

        private void PriceSocketOnErrorReceived(ObvenoWebSocket sender, Exception error)
        {
            // Cancellation errors return early and leave the connection status untouched.
            if (error is TaskCanceledException)
                return;

            SetConnectionStatusAsync(isUp: true);
        }

        private void PriceSocketOnStateChanged(ObvenoWebSocket sender, ObvenoWebSocket.CloseEventArgs e)
        {
        }

        private void SendRequest(WsRequest request, ObvenoWebSocket socket)
        {
            // Callers pass _privateSocket directly, so a null check here covers the time before it
            // has been created.
            if (socket is null)
            {
                this.LogDebug($"Attempted to send request {request} to NULL socket, message refused");
                return;
            }

            string requestString;
            try
            {
                // Serialization runs before the connection check, so a bad request is logged as an
                // error even when the socket is down.
                requestString = JsonConvert.SerializeObject(request);
            }
            catch (Exception ex)
            {
                this.LogError("Could not serialize request object", ex, forceShow: true);

                return;
            }

            try
            {
                // A disconnected socket only produces a debug line; the request is dropped, not
                // queued.
                if (!socket.IsConnected)
                {
                    this.LogDebug("Socket is not connected! Skipping sending: " + request.Method);
                    return;
                }

                socket.SendAsync(requestString);
            }
            catch (Exception ex)
            {
                this.LogError("Failed to send request:", ex, forceShow: true);
            }
        }

        private void DownloadRestrictions(RateLimiter rateLimiter, int flood)
        {
            // Only the status code reaches the log, and flood protection keeps repeated warnings
            // from filling it.
            this.LogWarnWithFloodProtection($"Trading restricted. Exceeding the limit. The request has been rejected by the system Status code {flood}");
        }

        /// <summary>
        /// Each request carries its own numeric id so replies can be told apart; all go to _privateSocket and
        /// are skipped when it is null or closed.
        /// </summary>
        private void SendHearBeat()
        {
            var ping = new WsRequest(2000) { Method = BRARIVIA.Phemex.WsMessages.Consts.MethodServerPing };
            var pingSpot = new WsRequest(2200) { Method = BRARIVIA.Phemex.WsMessages.Consts.MethodServerPingSpot };
            // Each call is checked on its own, so a closed socket yields one debug line per
            // request, five in all.
            SendRequest(ping, _privateSocket);
            SendRequest(pingSpot, _privateSocket);

            var queryBalance = new WsRequest(2300){ Method = BRARIVIA.Phemex.WsMessages.Consts.MethodBalanceQuery };
            SendRequest(queryBalance, _privateSocket);

            var queryOrder = new WsRequest(3000){ Method = BRARIVIA.Phemex.WsMessages.Consts.MethodQueryOrder };
            SendRequest(queryOrder, _privateSocket);

            var querySpotOrder = new WsRequest(3100){ Method = BRARIVIA.Phemex.WsMessages.Consts.MethodQuerySpotOrder };
            SendRequest(querySpotOrder, _privateSocket);
        }

        private void LogSocketDebug(ObvenoWebSocket socket, string message)
        {
            // With a null socket the prefix is empty, so "x" logs as ": x".
            this.LogDebug($"{socket?.GetHashCode()}: {message}");
        }

        private void LogSocketDebug(ObvenoWebSocket socket, string message, object[] args)
        {
            this.LogDebug($"{socket?.GetHashCode()}: {message}", args);
        }

        private void LogSocketInfo(ObvenoWebSocket socket, string message)
        {
            this.LogInfo($"{socket?.GetHashCode()}: {message}");
        }

        private void LogSocketWarn(ObvenoWebSocket socket, string message)
        {
            this.LogWarn($"{socket?.GetHashCode()}: {message}");
        }

        private void LogSocketError(ObvenoWebSocket socket, string message, Exception error)
        {
            this.LogError($"{socket?.GetHashCode()}: {message}", error, forceShow: true);
        }
    }
}
