using System.Linq;
using BRARIVIA.Binance.Rest.Commands;

/// <summary>
/// The keep-alive of the user data streams: each tick of the timer queues a listen key ping for
/// every registered API type.
/// </summary>
internal sealed partial class WebSocketManager
{
    private sealed partial class TimerState
    {
        /// <summary>
        /// The lock keeps two ticks from queueing at once; a stopped state queues nothing.
        /// </summary>
        public void OnTimerTick(object _)
        {
            lock (lockObject)
            {
                if (stopped)
                    return;

                foreach (var (apiType, endpoint) in owner._endpoints.ToArray())
                {
                    var handler = new PingHandler { endpoint = endpoint };
                    owner._commandDispatcher.CreateCommand<PingCommand>(apiType, handler.ApplyListenKey);
                }
            }
        }
    }
}
