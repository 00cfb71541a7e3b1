using com.dxfeed.api.events;

internal sealed partial class CandleSubscriptionManager
{
    private sealed partial class CandleListener
    {
        /// <summary>
        /// Candles of the subscription are queued and the queue is handed on with the request it serves.
        /// </summary>
        public void OnCandle<TB, TE>(TB buf) where TB : IDxEventBuf<TE> where TE : IDxCandle
        {
            foreach (var candle in buf)
                Bars.Enqueue(candle);

            CandlesReceived?.Invoke(_request, Bars);
        }
    }
}
