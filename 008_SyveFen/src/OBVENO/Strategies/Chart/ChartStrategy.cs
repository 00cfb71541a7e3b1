using System;
using OBVENO.DataFeedsCore;
using OBVENO.Indicators;
using Utils.Common.Logging;

namespace OBVENO.Strategies.Chart
{
    /// <summary>
    /// A trading strategy that runs on a chart: an indicator the chart's panels hold beside the others,
    /// listed with the platform's strategies by its state, account and security.
    /// </summary>
    public abstract class ChartStrategy : Indicator, IStrategy
    {
        private StrategyStates _state = StrategyStates.Stopped;

        public string Name => GetType().Name;

        public StrategyStates State
        {
            get => _state;
            private set
            {
                _state = value;
                RaisePropertyChanged(nameof(State));
            }
        }

        public Portfolio Portfolio { get; set; }

        public Security Security { get; set; }

        public TPlusLimits? TPlusLimit { get; set; }

        public decimal CurrentPosition { get; protected set; }

        public decimal AveragePrice { get; protected set; }

        public decimal OpenPnL { get; protected set; }

        public decimal ClosedPnL { get; protected set; }

        /// <summary>The logger the strategy's chart hands it while it is attached.</summary>
        public ILoggerSource ParentLoggerSource { get; set; }

        public event EventHandler<StrategyNotificationEventArgs> ShowNotification;

        public void Start() => State = StrategyStates.Started;

        public void Suspend() => State = StrategyStates.Suspended;

        public void Stop() => State = StrategyStates.Stopped;

        /// <summary>Stops the strategy and tells the platform why.</summary>
        public void StopWithNotification(string message)
        {
            Stop();
            ShowNotification?.Invoke(this, new StrategyNotificationEventArgs(Name, message, false));
        }
    }
}
