/*
 * View model that passes change notifications to handlers registered through explicit add and
 * remove methods, after the base class has handled them.
 */
using System;
using System.Threading;

namespace ChartPanels
{
    internal sealed class NotifyingBase : TimeZoneItemsViewModel
    {
        private EventHandler<ExchangeChangedEventArgs> _changed;

        public NotifyingBase(ITimeZoneStore store) : base(store)
        {
        }

        /// <summary>
        /// Lock-free subscribe: builds a combined delegate and swaps it in only if no other thread
        /// has changed the list in the meantime, otherwise it retries.
        /// </summary>
        public void AddChangedHandler(EventHandler<ExchangeChangedEventArgs> handler)
        {
            var current = _changed;
            EventHandler<ExchangeChangedEventArgs> previous;

            do
            {
                previous = current;
                var combined = (EventHandler<ExchangeChangedEventArgs>)Delegate.Combine(previous, handler);
                current = Interlocked.CompareExchange(ref _changed, combined, previous);
            }
            while (current != previous);
        }

        /// <summary>
        /// Uses the same retry loop as adding; removing a handler that is not registered leaves the
        /// list unchanged.
        /// </summary>
        public void RemoveChangedHandler(EventHandler<ExchangeChangedEventArgs> handler)
        {
            var current = _changed;
            EventHandler<ExchangeChangedEventArgs> previous;

            do
            {
                previous = current;
                var remaining = (EventHandler<ExchangeChangedEventArgs>)Delegate.Remove(previous, handler);
                current = Interlocked.CompareExchange(ref _changed, remaining, previous);
            }
            while (current != previous);
        }

        protected override void OnChanged(object sender, ExchangeChangedEventArgs e)
        {
            base.OnChanged(sender, e);
            // The field is read once, so a concurrent removal cannot set it to null between the
            // check and the call.
            _changed?.Invoke(sender, e);
        }
    }
}
