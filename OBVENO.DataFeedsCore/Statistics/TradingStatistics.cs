/*
 * Pairs fills into round trips and keeps the summary figures of those round trips. Process matches
 * a fill's open volume against the earliest opposite fills of the same account and security that
 * are still open, and hands each round trip to Add. Add records the round trip, extends the equity
 * curve and recomputes every parameter over the long, short and whole sets. The shared state
 * changes under one lock, and the lists' watchers are told only after the lock is released, so
 * their handlers never run while it is held.
 */
namespace OBVENO.DataFeedsCore.Statistics
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Utils.Common.Collections;

	/// <summary>
	/// Trading statistics computed from the fills: opposite fills of one account and security are
	/// paired first in, first out into round trips, whose results make the equity curve and the
	/// summary rows (for long round trips, short ones and all).
	/// </summary>
	public class TradingStatistics : ITradingStatistics
	{
		private readonly StatisticsList<Order> _orders = new StatisticsList<Order>();
		private readonly StatisticsList<MyTrade> _myTrades = new StatisticsList<MyTrade>();
		private readonly StatisticsList<HistoryMyTrade> _historyMyTrades = new StatisticsList<HistoryMyTrade>();
		private readonly StatisticsList<EquityValue> _equity = new StatisticsList<EquityValue>();
		private readonly StatisticsList<IStatisticsParameterGroup> _statistics = new StatisticsList<IStatisticsParameterGroup>();
		/// <summary>
		/// Fills with volume still unpaired; a fill leaves this list once its OpenVolume reaches
		/// zero.
		/// </summary>
		private readonly List<MyTrade> _openTrades = new List<MyTrade>();
		/// <summary>
		/// All round trips since the last Clear, the set every parameter is computed over.
		/// </summary>
		private readonly List<HistoryMyTrade> _closed = new List<HistoryMyTrade>();
		private readonly Parameter[] _parameters;
		private readonly object _sync = new object();
		/// <summary>
		/// Running total of round-trip results; it gives each equity point its TotalEquity.
		/// </summary>
		private decimal _totalEquity;

		public TradingStatistics()
		{
			// Each row holds a function over a set of round trips, so one definition serves the
			// long, short and total columns.
			_parameters = new[]
			{
				new Parameter("Net profit", typeof(decimal), t => t.Sum(h => h.PnL)),
				new Parameter("Gross profit", typeof(decimal), t => t.Where(h => h.PnL > 0).Sum(h => h.PnL)),
				new Parameter("Gross loss", typeof(decimal), t => t.Where(h => h.PnL < 0).Sum(h => h.PnL)),
				new Parameter("Commission", typeof(decimal), t => t.Sum(h => h.Commission ?? 0m)),
				new Parameter("Profit factor", typeof(decimal), ProfitFactor),
				new Parameter("Round trips", typeof(int), t => t.Count),
				new Parameter("Winning round trips", typeof(int), t => t.Count(h => h.PnL > 0)),
				new Parameter("Losing round trips", typeof(int), t => t.Count(h => h.PnL < 0)),
				new Parameter("Percent profitable", typeof(decimal), t => t.Count == 0 ? 0m : 100m * t.Count(h => h.PnL > 0) / t.Count),
				new Parameter("Average round trip", typeof(decimal), t => t.Count == 0 ? 0m : t.Sum(h => h.PnL) / t.Count),
				new Parameter("Largest win", typeof(decimal), t => t.Select(h => h.PnL).DefaultIfEmpty().Max() is var m && m > 0 ? m : 0m),
				new Parameter("Largest loss", typeof(decimal), t => t.Select(h => h.PnL).DefaultIfEmpty().Min() is var m && m < 0 ? m : 0m),
				new Parameter("Max drawdown", typeof(decimal), MaxDrawdown),
				new Parameter("Volume", typeof(decimal), t => t.Sum(h => h.CloseVolume)),
			};

			foreach (var parameter in _parameters)
				_statistics.Add(parameter);
		}

		public IMutableEnumerable<Order> Orders => _orders;

		public IMutableEnumerable<MyTrade> MyTrades => _myTrades;

		public IMutableEnumerable<HistoryMyTrade> HistoryMyTrades => _historyMyTrades;

		public IMutableEnumerable<EquityValue> Equity => _equity;

		public IMutableEnumerable<IStatisticsParameterGroup> Statistics => _statistics;

		public void Add(Order order) => _orders.Add(order);

		/// <summary>Replaces the listed copy of the order (same account and id), or lists it.</summary>
		public void Update(Order order) =>
			_orders.Update(order, o => ReferenceEquals(o, order) || (o.AccountID == order.AccountID && o.ExtId == order.ExtId));

		/// <summary>Lists a fill that takes no part in pairing.</summary>
		public void Add(MyTrade trade) => _myTrades.Add(trade);

		/// <summary>Adds a closed round trip to the equity curve and the summary rows.</summary>
		public void Add(HistoryMyTrade trade)
		{
			EquityValue point;
			lock (_sync)
			{
				// The round trip joins the set before Recalculate runs, so the rows already
				// include it when the change events fire below.
				_closed.Add(trade);
				_totalEquity += trade.PnL;
				point = new EquityValue { Time = trade.CloseTime, Equity = trade.PnL, TotalEquity = _totalEquity };
				Recalculate();
			}

			_historyMyTrades.Add(trade);
			_equity.Add(point);
			foreach (var parameter in _parameters)
				_statistics.RaiseChanged(parameter);
		}

		/// <summary>
		/// Lists the fill and pairs its open volume with the earliest open fills of the other
		/// direction in the same account and security. Both sides lose the paired volume; what the
		/// fill keeps open waits for later fills. Returns the round trips made.
		/// </summary>
		public IEnumerable<HistoryMyTrade> Process(MyTrade trade)
		{
			var made = new List<HistoryMyTrade>();
			lock (_sync)
			{
				// Oldest fills come first, which makes the pairing first in, first out. ToArray
				// takes a copy, so paired fills can be removed from _openTrades inside the loop.
				foreach (var enter in _openTrades
					         .Where(t => t.AccountID == trade.AccountID && t.SecurityId == trade.SecurityId && t.OrderDirection != trade.OrderDirection)
					         .OrderBy(t => t.Time)
					         .ToArray())
				{
					// Pairing reads OpenVolume rather than Volume, so the fill must arrive with
					// its unpaired volume there. A fill that arrives with zero pairs with nothing
					// and is not kept open.
					if (trade.OpenVolume <= 0)
						break;

					// A buy with 10 open is met by a sell of 4. The pair takes 4, the buy keeps 6
					// and stays open, and the sell ends at 0.
					var volume = Math.Min(enter.OpenVolume, trade.OpenVolume);
					enter.OpenVolume -= volume;
					trade.OpenVolume -= volume;
					if (enter.OpenVolume <= 0)
						_openTrades.Remove(enter);

					made.Add(CreateRoundTrip(enter, trade, volume));
				}

				if (trade.OpenVolume > 0)
					_openTrades.Add(trade);
			}

			_myTrades.Add(trade);
			// Add takes the lock again for each round trip, so the rows are recomputed once per
			// round trip made.
			foreach (var history in made)
				Add(history);

			return made;
		}

		public void Clear()
		{
			lock (_sync)
			{
				_openTrades.Clear();
				_closed.Clear();
				_totalEquity = 0m;
				// With no round trips left, every row recomputes to zero and the watchers see
				// zeros.
				Recalculate();
			}

			_orders.Clear();
			_myTrades.Clear();
			_historyMyTrades.Clear();
			_equity.Clear();
			foreach (var parameter in _parameters)
				_statistics.RaiseChanged(parameter);
		}

		private static HistoryMyTrade CreateRoundTrip(MyTrade enter, MyTrade exit, decimal volume)
		{
			var security = enter.Security ?? exit.Security;
			// For a short entry the sign flips, so a falling price gives a positive difference.
			var sign = enter.OrderDirection == OrderDirections.Buy ? 1m : -1m;
			var difference = sign * (exit.Price - enter.Price);
			// With a difference of 5, a TickSize of 0.5 and a volume of 4, this gives 5 / 0.5 × 4
			// = 40 ticks. The result is 0 when the tick size is unknown.
			var ticks = security != null && security.TickSize > 0 ? difference / security.TickSize * volume : 0m;
			// At a TickCost of 2 those 40 ticks give 80. Without a tick cost the result falls back
			// to the price difference times the volume, here 5 × 4 = 20.
			var gross = security != null && security.TickSize > 0 && security.TickCost > 0 ? ticks * security.TickCost : difference * volume;
			// Commission stays null only when neither fill has one. Otherwise each fill adds the
			// part that belongs to the paired volume, with a missing one counting as zero.
			var commission = enter.Commission == null && exit.Commission == null ? (decimal?)null : (Share(enter, volume) ?? 0m) + (Share(exit, volume) ?? 0m);

			return new HistoryMyTrade
			{
				AccountID = enter.AccountID,
				SecurityId = enter.SecurityId,
				SecurityCode = security?.Code ?? enter.SecurityId,
				Security = security,
				Portfolio = enter.Portfolio,
				Direction = enter.OrderDirection,
				OpenTime = enter.Time,
				OpenPrice = enter.Price,
				OpenVolume = volume,
				CloseTime = exit.Time,
				ClosePrice = exit.Price,
				CloseVolume = volume,
				PricePnL = difference * volume,
				TicksPnL = ticks,
				PnL = gross + (commission ?? 0m),
				Commission = commission,
				Comment = enter.Comment,
				EnterTrade = enter,
				ExitTrade = exit,
			};
		}

		/// <summary>The part of the fill's commission (negative where charged) that falls on the paired volume.</summary>
		private static decimal? Share(MyTrade trade, decimal volume) =>
			trade.Commission == null || trade.Volume == 0 ? null : trade.Commission * volume / trade.Volume;

		private static decimal ProfitFactor(IReadOnlyCollection<HistoryMyTrade> trades)
		{
			var loss = -trades.Where(h => h.PnL < 0).Sum(h => h.PnL);
			// Wins of 120 against losses of −40 give 3. When there are no losses the result is 0,
			// which avoids a division by zero.
			return loss == 0 ? 0m : trades.Where(h => h.PnL > 0).Sum(h => h.PnL) / loss;
		}

		private static decimal MaxDrawdown(IReadOnlyCollection<HistoryMyTrade> trades)
		{
			// Results of 50, −80 and 20 give running equity of 50, −30 and −10. The peak is 50, so
			// the drawdown is 80. Because equity starts at zero, a first loss already counts as
			// drawdown.
			decimal equity = 0m, peak = 0m, drawdown = 0m;
			foreach (var trade in trades.OrderBy(h => h.CloseTime))
			{
				equity += trade.PnL;
				peak = Math.Max(peak, equity);
				drawdown = Math.Max(drawdown, peak - equity);
			}

			return drawdown;
		}

		private void Recalculate()
		{
			// A round trip opened by a buy counts as long and one opened by a sell counts as
			// short.
			var longs = _closed.Where(h => h.Direction == OrderDirections.Buy).ToArray();
			var shorts = _closed.Where(h => h.Direction == OrderDirections.Sell).ToArray();
			var all = _closed.ToArray();
			foreach (var parameter in _parameters)
			{
				parameter.Long = parameter.Compute(longs);
				parameter.Short = parameter.Compute(shorts);
				parameter.Total = parameter.Compute(all);
			}
		}

		private sealed class Parameter : IStatisticsParameterGroup
		{
			public Parameter(string name, Type type, Func<IReadOnlyCollection<HistoryMyTrade>, decimal> compute)
			{
				Name = name;
				Type = type;
				Compute = compute;
			}

			/// <summary>
			/// Receives the round trips of one column and returns that column's value.
			/// </summary>
			public Func<IReadOnlyCollection<HistoryMyTrade>, decimal> Compute { get; }

			public string Name { get; }

			public decimal Long { get; set; }

			public decimal Short { get; set; }

			public decimal Total { get; set; }

			public Type Type { get; }
		}
	}
}
