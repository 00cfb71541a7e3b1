/*
 * Builds subscribe or unsubscribe requests; each factory fills Args with one topic string and sets
 * the two unserialized flags. Only op and args reach the JSON, op being derived from Subscribe, so
 * one topic string serves both directions.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bybit.Messages
{
    public class BybitWsSubscribe
    {
        [JsonProperty("op")]
        public string Operation => Subscribe ? "subscribe" : "unsubscribe";

        [JsonProperty("args")]
        public string[] Args { get; set; }

        [JsonIgnore]
        public bool Subscribe { get; set; }

        [JsonIgnore]
        public bool IsPublic { get; set; }

        public override string ToString()
        {
            // Null Args yields null and prints as empty text, while an empty array falls through
            // to the array's type name.
            var args = Args != null && Args.Length > 0
                ? "Subscribe List [" + string.Join(", ", Args) + "]"
                : Args?.ToString();

            return $"Ws Message => {Operation}. \r\nargs => {args}";
        }

        /// <summary>
        /// The symbol is inserted verbatim without checks: Ticks("BTCUSD") gives topic
        /// "tickers.BTCUSD" and ToString "Ws Message =&gt; subscribe. args =&gt; Subscribe List
        /// [tickers.BTCUSD]"; subscribe false sends the same topic with op "unsubscribe".
        /// </summary>
        public static BybitWsSubscribe Ticks(string symbol, bool subscribe = true)
        {
            return new BybitWsSubscribe
            {
                Args = new[] { $"tickers.{symbol}" },
                Subscribe = subscribe,
                IsPublic = true
            };
        }

        /// <summary>
        /// Dom25("BTCUSD") gives "orderbook.25.BTCUSD"; Dom200 differs only in the number in the
        /// topic.
        /// </summary>
        public static BybitWsSubscribe Dom25(string symbol, bool subscribe = true)
        {
            return new BybitWsSubscribe
            {
                Args = new[] { $"orderbook.25.{symbol}" },
                Subscribe = subscribe,
                IsPublic = true
            };
        }

        public static BybitWsSubscribe Dom200(string symbol, bool subscribe = true)
        {
            return new BybitWsSubscribe
            {
                Args = new[] { $"orderbook.200.{symbol}" },
                Subscribe = subscribe,
                IsPublic = true
            };
        }

        /// <summary>
        /// InstrumentInfo("BTCUSD") gives "instrument_info.100ms.BTCUSD".
        /// </summary>
        public static BybitWsSubscribe InstrumentInfo(string symbol, bool subscribe = true)
        {
            return new BybitWsSubscribe
            {
                Args = new[] { $"instrument_info.100ms.{symbol}" },
                Subscribe = subscribe,
                IsPublic = true
            };
        }

        /// <summary>
        /// Account topics take no symbol, so each factory from here to Wallet sends a single fixed
        /// topic name.
        /// </summary>
        public static BybitWsSubscribe Positions(bool subscribe = true)
        {
            return new BybitWsSubscribe
            {
                Args = new[] { $"position" },
                Subscribe = subscribe,
                IsPublic = false
            };
        }

        public static BybitWsSubscribe Executions(bool subscribe = true)
        {
            return new BybitWsSubscribe
            {
                Args = new[] { $"execution" },
                Subscribe = subscribe,
                IsPublic = false
            };
        }

        public static BybitWsSubscribe Orders(bool subscribe = true)
        {
            return new BybitWsSubscribe
            {
                Args = new[] { $"order" },
                Subscribe = subscribe,
                IsPublic = false
            };
        }

        public static BybitWsSubscribe StopOrders(bool subscribe = true)
        {
            return new BybitWsSubscribe
            {
                Args = new[] { $"stop_order" },
                Subscribe = subscribe,
                IsPublic = false
            };
        }

        public static BybitWsSubscribe Wallet(bool subscribe = true)
        {
            return new BybitWsSubscribe
            {
                Args = new[] { $"wallet" },
                Subscribe = subscribe,
                IsPublic = false
            };
        }

        /// <summary>
        /// Liquidations of one symbol. Example: "liquidation.BTCUSD".
        /// </summary>
        public static BybitWsSubscribe LiquidationSubscribe(string symbol, bool subscribe = true)
        {
            // Per-symbol form; Liquidations below sends the bare "liquidation" topic instead.
            return new BybitWsSubscribe
            {
                Args = new[] { $"liquidation.{symbol}" },
                Subscribe = subscribe,
                IsPublic = true
            };
        }

        /// <summary>
        /// No symbol, yet marked public like the other market-data topics.
        /// </summary>
        public static BybitWsSubscribe Liquidations(bool subscribe = true)
        {
            return new BybitWsSubscribe
            {
                Args = new[] { $"liquidation" },
                Subscribe = subscribe,
                IsPublic = true
            };
        }
    }
}
