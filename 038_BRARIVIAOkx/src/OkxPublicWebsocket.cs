/*
 * Public OKX websocket that records which instrument channels it carries, up to a fixed limit, and
 * paces outgoing requests through a one-slot RateLimiter. TryAddSubscription records requests
 * before they are sent; Stop either keeps the records and sets NeedReset for a reconnect, or
 * clears them. Callers await WaitWsRequestAsync before each request, and the limiter's Throttle
 * event logs a warning when requests are delayed.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using BRARIVIA.Okx.WsMessages;
using Utils.Common;
using Utils.Common.Network;
using Utils.Common.Logging;
#pragma warning disable 1591

namespace BRARIVIA.Okx
{
    public class OkxPublicWebsocket: ObvenoWebSocket
    {
        private readonly int _subscriptionLimit;
        private readonly RateLimiter _reqLimiter = new (1);
        /// <summary>
        /// ConcurrentBag lets several threads add subscriptions, but it allows duplicates and has
        /// no per-item removal, so entries leave only through Clear in Stop.
        /// </summary>
        private readonly ConcurrentBag<PublicSubscription> _mySubs = new();
        private bool _needReset;

        public OkxPublicWebsocket(BaseLoggerSource logger, int subLimit) : base(logger)
        {
            _subscriptionLimit = subLimit;
            _reqLimiter.Throttle += ReqThrottle;
        }

        #region Properties

        private ConcurrentBag<PublicSubscription> MySubs => _mySubs;

        public bool NeedReset
        {
            get => _needReset;
            private set => _needReset = value;
        }
        
        #endregion

        #region Methods

        public ConcurrentBag<PublicSubscription> GetCurrentSubscriptions() => MySubs;

        /// <summary>
        /// The check uses &gt;=, so the total must stay below the limit. Example: limit 10, 7 held,
        /// 3 requested gives 10 and is refused. A request that is not a WsInstrumentSubscription
        /// throws partway through, and earlier items in the list remain added.
        /// </summary>
        public bool TryAddSubscription(List<IWsRequest> subs)
        {
            if (MySubs.Count + subs.Count >= _subscriptionLimit)
                return false;
            
            foreach (var request in subs)
            {
                var subscription = request as WsInstrumentSubscription;
                if (subscription != null)
                {
                    MySubs.Add(new PublicSubscription{
                        SecurityId = subscription.InstId, Type = subscription.Channel
                    });
                }
                else
                {
                    throw new ArgumentOutOfRangeException("Can not use this type " + request.GetType().Name);
                }
            }

            return true;
        }
        
        /// <summary>
        /// With reconnect the subscription records survive for resubscribing and NeedReset is
        /// raised; otherwise they are discarded.
        /// </summary>
        public async Task Stop(bool reconnect = false)
        {
            await StopAsync();
            if (reconnect)
                NeedReset = true;
            else
                MySubs.Clear();
        }

        public async Task WaitWsRequestAsync(bool isPing = false)
        {
            // A ping does not wait: it calls FillQueue(1) and returns, while other requests await
            // a slot.
            if (isPing)
            {
                _reqLimiter.FillQueue(1); 
                return;
            }
            await _reqLimiter.WaitAsync(1);
        }

        private void ReqThrottle(RateLimiter limiter, int delay)
        {
            this.LogWarn($"Ws reach {delay} requests delay");
        }
        
        #endregion
    }
}
