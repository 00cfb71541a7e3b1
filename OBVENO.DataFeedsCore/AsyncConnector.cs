using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Utils.Common.Logging;
using Utils.Common.Network;

namespace OBVENO.DataFeedsCore
{
    /// <summary>
    /// Base of a connector written with async methods. The requests run as tasks on the
    /// connector's worker thread, and the awaits inside them come back to that thread, so the
    /// connector's state is touched from one thread only.
    /// </summary>
    public abstract class AsyncConnector<TOrderId, TSecurityId> : BaseConnector<object, TOrderId, TSecurityId>
    {
        /// <summary>Continues on the connector's worker thread (at once if already there).</summary>
        protected SynchronizationContextAwaiter SwitchToConnectorThreadAsync()
        {
            return new SynchronizationContextAwaiter(ConnectorContext);
        }

        /// <summary>
        /// Continues on the connector's worker thread after everything queued before.
        /// </summary>
        protected SynchronizationContextQueueAwaiter WaitConnectorQueueAsync()
        {
            return new SynchronizationContextQueueAwaiter(ConnectorContext);
        }

        /// <summary>By default the known securities are searched.</summary>
        protected virtual Task OnSearchSecuritiesAsync(SecurityFilter filter)
        {
            base.OnSearchSecurities(filter);
            return Task.CompletedTask;
        }

        protected virtual Task OnSubscribeMarketDataAsync(Security security, SubscriptionType subscriptionTypes)
        {
            return Task.CompletedTask;
        }

        protected virtual Task OnUnsubscribeMarketDataAsync(Security security, SubscriptionType subscriptionTypes)
        {
            return Task.CompletedTask;
        }

        /// <summary>Applies an exchange's report of an order to the order the connector tracks under its id.</summary>
        protected new void OrderChanged(MyOrder order) => ProcessOrder(order);

        protected virtual Task OnRegisterOrderAsync(Order order)
        {
            return PlaceOrder(order);
        }

        /// <summary>Sends a new order to the server; <see cref="OnRegisterOrderAsync"/> calls it.</summary>
        public virtual Task PlaceOrder(Order order)
        {
            throw new NotSupportedException("Trading is not supported by this connection.");
        }

        /// <summary>A web socket of the connector failed; by default the error is logged.</summary>
        public virtual void OnError(ObvenoWebSocket client, Exception exception)
        {
            this.LogError($"Web socket {client?.Url} error", exception);
        }

        protected virtual Task OnCancelOrderAsync(Order order, long extId)
        {
            throw new NotSupportedException("Trading is not supported by this connection.");
        }

        /// <summary>Sends a new order to the exchange (a connector that places orders this way overrides it).</summary>
        public virtual Task SendNewOrderAsync(Order order, CancellationToken ct)
        {
            throw new NotSupportedException("Trading is not supported by this connection.");
        }

        /// <summary>Periodic work of a connector (values it asks the exchange for again).</summary>
        public virtual void OnCalculateValues()
        {
        }

        protected override void OnSearchSecurities(SecurityFilter filter)
        {
            Run(() => OnSearchSecuritiesAsync(filter), $"Search securities {filter}",
                ex => RaiseSearchSecuritiesResult(filter, ex, Enumerable.Empty<Security>()));
        }

        protected override void OnSubscribeMarketData(Security security, SubscriptionType subscriptionTypes)
        {
            Run(() => OnSubscribeMarketDataAsync(security, subscriptionTypes), $"Subscription to {security} {subscriptionTypes}",
                ex => RaiseRegisterSecurityResult(security, subscriptionTypes, ex));
        }

        protected override void OnUnsubscribeMarketData(Security security, SubscriptionType subscriptionTypes)
        {
            Run(() => OnUnsubscribeMarketDataAsync(security, subscriptionTypes), $"Unsubscription from {security} {subscriptionTypes}", null);
        }

        protected override void OnRegisterOrder(Order order)
        {
            Run(() => OnRegisterOrderAsync(order), $"Order {order} registration",
                ex => ProcessOrderError(order, ex.Message, true));
        }

        protected override void OnCancelOrder(Order order, long extId)
        {
            Run(() => OnCancelOrderAsync(order, extId), $"Order {order} cancellation",
                ex => ProcessOrderError(order, ex.Message, false));
        }

        private async void Run(Func<Task> action, string what, Action<Exception> onError)
        {
            try
            {
                await action();
            }
            catch (Exception ex)
            {
                this.LogError($"{what} failed", ex);
                onError?.Invoke(ex);
            }
        }
    }

    /// <summary>
    /// Awaits getting onto a synchronization context: done at once when the code already runs in
    /// it, else the rest runs when the context gets to it.
    /// </summary>
    public readonly struct SynchronizationContextAwaiter : INotifyCompletion
    {
        private readonly SynchronizationContext _context;

        public SynchronizationContextAwaiter(SynchronizationContext context)
        {
            _context = context;
        }

        public bool IsCompleted => SynchronizationContext.Current == _context;

        public SynchronizationContextAwaiter GetAwaiter() => this;

        public void OnCompleted(Action continuation) => _context.Post(state => ((Action)state)(), continuation);

        public void GetResult()
        {
        }
    }

    /// <summary>
    /// Awaits the queue of a synchronization context: the rest always runs in the context, after
    /// what was posted to it before.
    /// </summary>
    public readonly struct SynchronizationContextQueueAwaiter : INotifyCompletion
    {
        private readonly SynchronizationContext _context;

        public SynchronizationContextQueueAwaiter(SynchronizationContext context)
        {
            _context = context;
        }

        public bool IsCompleted => false;

        public SynchronizationContextQueueAwaiter GetAwaiter() => this;

        public void OnCompleted(Action continuation) => _context.Post(state => ((Action)state)(), continuation);

        public void GetResult()
        {
        }
    }
}
