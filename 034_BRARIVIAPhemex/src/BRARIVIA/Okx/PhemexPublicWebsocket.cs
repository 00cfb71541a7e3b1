/*
 * Keeps a capped set of public-feed subscriptions on top of the base websocket and paces outgoing
 * requests through a rate limiter constructed with 20. TryAddSubscription, GetCurrentSubscriptions
 * and Stop all share one concurrent bag. Stop either clears that bag, or keeps it and sets
 * NeedReset when called for a reconnect. Callers await WaitWsRequestAsync before each request.
 */
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Utils.Common.Logging;
using Utils.Common.Network;

namespace BRARIVIA.Okx
{
    public class PhemexPublicWebsocket : ObvenoWebSocket
    {
        private readonly int _subLimit;
        private readonly RateLimiter _rateLimiter = new RateLimiter(20);
        private readonly ConcurrentBag<PublicSubscription> _subscriptions = new ConcurrentBag<PublicSubscription>();
        private bool _needReset;

        public PhemexPublicWebsocket(BaseLoggerSource logger, int subLimit) : base(logger)
        {
            _subLimit = subLimit;
            _rateLimiter.Throttle += (rl,
                delay) =>
                this.LogWarn($"Websocket request reached limit. Forcing {delay}ms delay.");
        }

        private ConcurrentBag<PublicSubscription> GetSubs() => _subscriptions;

        public bool NeedReset => _needReset;

        private void SetNeedReset(bool value) => _needReset = value;

        public ConcurrentBag<PublicSubscription> GetCurrentSubscriptions() => GetSubs();

        public bool TryAddSubscription(string instId, string type)
        {
            var subCount = GetSubs()
                .Count;
            // Once the count reaches _subLimit, nothing is added. For example, with a limit of 2
            // and two entries, a third call returns false. The same instId and type can be added
            // twice, and each copy counts toward the limit.
            if (subCount >= _subLimit)
            {
                return false;
            }
            
            GetSubs()
                .Add(new PublicSubscription
                {
                    SecurityId = instId,
                    Type = type,
                });
            
            return true;
        }

        /// <summary>
        /// Because this uses new rather than override, a call made through a base-typed reference
        /// runs only base.Stop and skips this logic.
        /// </summary>
        public new void Stop(bool reconnect = false)
        {
            base.Stop();

            if (reconnect)
            {
                SetNeedReset(true);
                return;
            }
            
            GetSubs()
                .Clear();
        }

        public async Task WaitWsRequestAsync()
        {
            // Each request takes one unit from the limiter. When the limit is hit, the Throttle
            // handler logs the forced delay.
            await _rateLimiter.WaitAsync(1, null);
        }
    }

    public class PublicSubscription
    {
        public string SecurityId { get; set; }
        public string Type { get; set; }
    }
}
