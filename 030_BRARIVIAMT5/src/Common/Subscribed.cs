using System;
using System.Collections.Generic;
using System.Linq;

namespace BRARIVIA.MT5
{
    /// <summary>
    /// What a symbol is subscribed to: each kind holds the transaction id of its subscription (0: none), the
    /// candles one id per time frame.
    /// </summary>
    public class Subscribed
    {
        /// <summary>The time frames, in minutes, the terminal builds bars for.</summary>
        public static readonly int[] Frames = { 1, 5, 15, 30, 60, 240, 1440, 10080 };

        readonly Dictionary<int, long> _candles = new Dictionary<int, long>();

        public long DepthSubscriber { get; set; }

        public long TradesSubscriber { get; set; }

        public long Level1Subscriber { get; set; }

        public int? MaxDepth { get; set; }

        /// <summary>The last level1 snapshot sent, the base of the next difference.</summary>
        public Level1Info Level1 { get; set; }

        public bool IsDepthSubsribed => DepthSubscriber != 0;

        public bool IsTradesSubsribed => TradesSubscriber != 0;

        public bool IsLevel1Subsribed => Level1Subscriber != 0;

        /// <summary>Subscribes the frame's candles under the id (0 unsubscribes); false for a frame not built.</summary>
        public bool Subscribe(TimeSpan frame, long transactionId)
        {
            var minutes = (int)frame.TotalMinutes;
            if (!Frames.Contains(minutes) || frame != TimeSpan.FromMinutes(minutes))
                return false;

            if (transactionId == 0)
                _candles.Remove(minutes);
            else
                _candles[minutes] = transactionId;
            return true;
        }

        /// <summary>
        /// The bars that closed at this server minute: one for each subscribed frame the minute ends; weeks end
        /// on <paramref name="weekStart"/>.
        /// </summary>
        public IEnumerable<SymbolParam> GetLastBars(string symbol, long serverMinute, DayOfWeek weekStart)
        {
            foreach (var pair in _candles)
            {
                var closed = pair.Key == 10080
                    ? serverMinute % 1440 == 0 && DateTimeOffset.FromUnixTimeSeconds(serverMinute * 60).DayOfWeek == weekStart
                    : serverMinute % pair.Key == 0;
                if (closed)
                    yield return new SymbolParam { Symbol = symbol, Param = pair.Value, Param2 = pair.Key };
            }
        }
    }
}
