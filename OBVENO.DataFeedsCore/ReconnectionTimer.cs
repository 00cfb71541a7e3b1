using System;
using System.Threading;
using Utils.Common.Logging;

namespace OBVENO.DataFeedsCore
{
    /// <summary>
    /// Connects again after a connection is lost: waits the first period, and while the owner is
    /// still not connected, asks it to reconnect and waits the next period (the last one repeats).
    /// </summary>
    public class ReconnectionTimer
    {
        private readonly ILoggerSource _logger;
        private readonly Func<bool> _isConnected;
        private readonly Action _reconnect;
        private readonly object _sync = new object();
        private Timer _timer;
        private int _attempt;

        public ReconnectionTimer(ILoggerSource logger, Func<bool> isConnected, Action reconnect)
        {
            _logger = logger;
            _isConnected = isConnected;
            _reconnect = reconnect;
        }

        /// <summary>The waits before each attempt.</summary>
        public TimeSpan[] Periods { get; } =
        {
            TimeSpan.FromSeconds(1),
            TimeSpan.FromSeconds(2),
            TimeSpan.FromSeconds(5),
            TimeSpan.FromSeconds(10),
            TimeSpan.FromSeconds(15),
            TimeSpan.FromSeconds(30),
            TimeSpan.FromSeconds(60),
        };

        /// <summary>Starts waiting for the first attempt, unless the timer runs already.</summary>
        public void Start()
        {
            lock (_sync)
            {
                if (_timer != null)
                    return;

                _attempt = 0;
                _timer = new Timer(OnTimer, null, Periods[0], Timeout.InfiniteTimeSpan);
            }
        }

        public void Stop()
        {
            lock (_sync)
            {
                _timer?.Dispose();
                _timer = null;
                _attempt = 0;
            }
        }

        private void OnTimer(object state)
        {
            lock (_sync)
            {
                if (_timer == null)
                    return;
            }

            if (_isConnected())
            {
                Stop();
                return;
            }

            try
            {
                _logger?.LogInfo($"Reconnecting, attempt {_attempt + 1}");
                _reconnect();
            }
            catch (Exception ex)
            {
                _logger?.LogError("Reconnection failed", ex);
            }

            lock (_sync)
            {
                if (_timer == null)
                    return;

                _attempt++;
                _timer.Change(Periods[Math.Min(_attempt, Periods.Length - 1)], Timeout.InfiniteTimeSpan);
            }
        }
    }
}
