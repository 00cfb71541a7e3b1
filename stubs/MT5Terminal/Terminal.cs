// Stand-in for the MetaTrader 5 terminal with its integration: it loads 030's Commander the way the terminal's
// integration does (the BRARIVIA.MT5 assembly, the Commander by name), serves the FIX side on a loopback port (the
// session of the StockSharp stand-in's FIX adapter: logon, then one message a line, handed to
// Commander.FixRequest; the Commander's NewMessage goes back), and plays the terminal's expert: it asks the
// Commander for the next command, takes the command's argument and answers it from the run's input file
// (terminal.json: account, symbols, books, ticks, positions) and from what earlier requests carried (orders
// placed, filled against the book, cancelled; positions moved by fills). It pushes the account every second.
namespace MT5Terminal
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;

	using BRARIVIA.MT5;
	using BRARIVIA.MT5.Common;

	using StockSharp.Messages;

	public sealed class TerminalInput
	{
		public AccountInfo Account { get; set; }
		public SymbolInfo[] Symbols { get; set; } = Array.Empty<SymbolInfo>();
		public Dictionary<string, PriceVolume[]> Books { get; set; } = new();
		public Dictionary<string, TradeTick[]> Ticks { get; set; } = new();
		public List<PositionInfo> Positions { get; set; } = new();
	}

	/// <summary>The expert's side: carries out the Commander's commands. Call <see cref="Step"/> from one thread.</summary>
	public sealed class Terminal
	{
		const int TRADE_RETCODE_PLACED = 10008;
		const int TRADE_RETCODE_DONE = 10009;
		const int TRADE_RETCODE_INVALID = 10013;
		const int TRADE_RETCODE_INVALID_VOLUME = 10014;
		const int ERR_MARKET_UNKNOWN_SYMBOL = 4301;

		readonly ICommander _commander;
		readonly TerminalInput _input;
		readonly Action<string> _log;
		readonly List<OrderInfo> _orders = new();
		long _lastOrderId = 1000, _lastDealId = 5000;
		DateTime _lastAccount;

		public Terminal(ICommander commander, TerminalInput input, Action<string> log)
		{
			_commander = commander;
			_input = input;
			_log = log;
		}

		/// <summary>The Commander as the terminal's integration creates it: by name from its assembly.</summary>
		public static ICommander CreateCommander()
			=> (ICommander)Activator.CreateInstance(typeof(ICommander).Assembly.GetType("BRARIVIA.MT5.Commander", true), true);

		static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

		/// <summary>One turn of the expert's timer: the account push, then the next command, if any.</summary>
		public void Step()
		{
			if (DateTime.UtcNow - _lastAccount >= TimeSpan.FromSeconds(1))
			{
				_lastAccount = DateTime.UtcNow;
				_commander.MqlRequest(Tuple.Create(Now, _input.Account));
			}

			var command = _commander.GetCommand();
			if (command == Commands.None)
				return;

			_log($"command {command}");
			switch (command)
			{
				case Commands.GetAccount:
					_commander.MqlRequest(Tuple.Create(Now, _input.Account));
					break;
				case Commands.GetSymbols:
					_commander.MqlRequest(_input.Symbols);
					break;
				case Commands.SubscribeDepth:
				case Commands.SubscribeTrades:
				case Commands.SubscribeLevel1:
					Subscribe(command, (Tuple<int, SymbolParam>)_commander.MqlRequest(command.ToString()));
					break;
				case Commands.GetOrders:
				{
					var id = _commander.MqlRequest(command.ToString()) as long?;
					_commander.MqlRequest(_orders.Where(o => id == null || o.ID == id).ToArray());
					break;
				}
				case Commands.GetPositions:
				{
					var symbol = _commander.MqlRequest(command.ToString()) as string;
					_commander.MqlRequest(_input.Positions.Where(p => symbol == null || p.Symbol == symbol).ToArray());
					break;
				}
				case Commands.OrderCommand:
					Trade((TradeRequest)_commander.MqlRequest(command.ToString()));
					break;
				case Commands.GetHistoryBars:
				{
					var bars = (HistoryBarsCommand)_commander.MqlRequest(command.ToString());
					bars.Error = new ErrorInfo { Code = Symbol(bars.Symbol) == null ? ERR_MARKET_UNKNOWN_SYMBOL : 0 };
					_commander.MqlRequest(Tuple.Create(bars, Array.Empty<MqlRates>()));
					break;
				}
				case Commands.GetLastBars:
					_commander.MqlRequest(command.ToString());
					_commander.MqlRequest(Tuple.Create(Array.Empty<BarWithName>(), Array.Empty<ErrorInfo>()));
					break;
			}
		}

		SymbolInfo Symbol(string name) => _input.Symbols.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.InvariantCultureIgnoreCase));

		/// <summary>Answers the subscription; a subscribed symbol's book, ticks or quotes follow at once.</summary>
		void Subscribe(Commands command, Tuple<int, SymbolParam> arg)
		{
			var symbol = Symbol(arg.Item2.Symbol);
			_log($"{command} {(arg.Item1 == 1 ? "on" : "off")} {arg.Item2.Symbol}");
			_commander.MqlRequest(new ErrorInfo { Code = symbol == null ? ERR_MARKET_UNKNOWN_SYMBOL : 0 });
			if (symbol == null || arg.Item1 != 1)
				return;

			var book = _input.Books.TryGetValue(symbol.Name, out var b) ? b : Array.Empty<PriceVolume>();
			switch (command)
			{
				case Commands.SubscribeDepth:
					_commander.MqlRequest(Tuple.Create(new SymbolParam { Symbol = symbol.Name, Param = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() }, book));
					break;
				case Commands.SubscribeTrades:
					if (_input.Ticks.TryGetValue(symbol.Name, out var ticks))
						_commander.MqlRequest(Tuple.Create(new SymbolParam { Symbol = symbol.Name }, ticks));
					break;
				case Commands.SubscribeLevel1:
					_commander.MqlRequest(new[]
					{
						new Level1Info
						{
							Symbol = symbol.Name,
							Ask = book.Where(e => e.IsAsk).Select(e => e.Price).DefaultIfEmpty().Min(),
							Bid = book.Where(e => e.IsBid).Select(e => e.Price).DefaultIfEmpty().Max(),
							LastQuoteTime = DateTimeOffset.UtcNow,
							SymbolPoint = symbol.PriceStep,
							PriceStep = symbol.PriceStep,
							VolumeStep = symbol.VolumeStep,
						}
					});
					break;
			}
		}

		/// <summary>
		/// Carries out a trade request: an order is refused for an unknown symbol or a volume off the symbol's
		/// step; a market order, or a limit order crossing the book's best price, fills there at once; other
		/// orders stay placed until removed.
		/// </summary>
		void Trade(TradeRequest req)
		{
			_log($"trade request {req}");
			var symbol = Symbol(req.Symbol);
			var result = new TradeResult();
			OrderInfo order = null;

			if (req.Action is TradeRequestAction.DEAL or TradeRequestAction.PENDING)
			{
				if (symbol == null)
					result.RetCode = TRADE_RETCODE_INVALID;
				else if (req.Volume <= 0 || (symbol.VolumeStep > 0 && Math.Abs(Math.Round(req.Volume / symbol.VolumeStep) * symbol.VolumeStep - req.Volume) > 1e-9))
					result.RetCode = TRADE_RETCODE_INVALID_VOLUME;
				else
				{
					order = new OrderInfo
					{
						ID = ++_lastOrderId,
						UserID = req.UserOrderID,
						Symbol = symbol.Name,
						Type = req.OrderType,
						State = OrderState.PLACED,
						PriceOpen = req.Price,
						VolumeOpen = req.Volume,
						VolumeCurrent = req.Volume,
						StopLimit = req.StopLimit,
						StopLoss = req.StopLoss,
						TakeProfit = req.TakeProfit,
						Comment = req.Comment,
					};
					_orders.Add(order);
					result = new TradeResult { RetCode = req.Action == TradeRequestAction.DEAL ? TRADE_RETCODE_DONE : TRADE_RETCODE_PLACED, OrderID = order.ID };
				}
				_log($"trade result {result}");
				_commander.MqlRequest(Tuple.Create(result, order));
				if (order == null)
					return;

				Transaction(TransactionType.ORDER_ADD, order, order.VolumeCurrent);
				var fill = FillPrice(order);
				if (fill != null)
				{
					var volume = order.VolumeCurrent;
					order.VolumeCurrent = 0;
					order.State = OrderState.FILLED;
					_orders.Remove(order);
					Move(order, fill.Value, volume);
					Transaction(TransactionType.DEAL_ADD, order, volume, fill.Value, ++_lastDealId);
					Transaction(TransactionType.ORDER_DELETE, order, 0);
				}
				return;
			}

			if (req.Action == TradeRequestAction.REMOVE)
			{
				order = _orders.FirstOrDefault(o => o.ID == req.OrderID);
				result.RetCode = order == null ? TRADE_RETCODE_INVALID : TRADE_RETCODE_DONE;
				result.OrderID = req.OrderID;
				_log($"trade result {result}");
				_commander.MqlRequest(Tuple.Create(result, order));
				if (order == null)
					return;

				order.State = OrderState.CANCELED;
				_orders.Remove(order);
				Transaction(TransactionType.ORDER_DELETE, order, order.VolumeCurrent);
				return;
			}

			result.RetCode = TRADE_RETCODE_INVALID;
			_commander.MqlRequest(Tuple.Create(result, order));
		}

		/// <summary>The book's best opposite price where the order fills now; null when it stays placed.</summary>
		double? FillPrice(OrderInfo order)
		{
			var book = _input.Books.TryGetValue(order.Symbol, out var b) ? b : Array.Empty<PriceVolume>();
			var buy = order.Type.IsAnyBuy();
			var best = buy
				? book.Where(e => e.IsAsk).Select(e => (double?)e.Price).Min()
				: book.Where(e => e.IsBid).Select(e => (double?)e.Price).Max();
			return order.Type switch
			{
				OrderType.BUY or OrderType.SELL => best ?? order.PriceOpen,
				OrderType.BUY_LIMIT when best <= order.PriceOpen => best,
				OrderType.SELL_LIMIT when best >= order.PriceOpen => best,
				_ => null,
			};
		}

		/// <summary>Moves the symbol's position by a fill.</summary>
		void Move(OrderInfo order, double price, double volume)
		{
			var signed = order.Type.IsAnyBuy() ? volume : -volume;
			var index = _input.Positions.FindIndex(p => p.Symbol == order.Symbol);
			var old = index < 0 ? new PositionInfo { Symbol = order.Symbol } : _input.Positions[index];
			var oldSigned = old.IsSell ? -old.Volume : old.Volume;
			var now = oldSigned + signed;
			var position = new PositionInfo
			{
				Symbol = order.Symbol,
				IsSell = now < 0,
				Volume = Math.Abs(now),
				PriceOpen = Math.Sign(now) == Math.Sign(oldSigned) && Math.Abs(now) > Math.Abs(oldSigned)
					? (old.PriceOpen * Math.Abs(oldSigned) + price * volume) / Math.Abs(now)
					: Math.Sign(now) == Math.Sign(oldSigned) ? old.PriceOpen : price,
				Profit = old.Profit,
			};
			if (index >= 0 && now == 0)
				_input.Positions.RemoveAt(index);
			else if (index >= 0)
				_input.Positions[index] = position;
			else
				_input.Positions.Add(position);
		}

		void Transaction(TransactionType type, OrderInfo order, double volume, double price = 0, long deal = 0)
		{
			var trans = new TradeTransaction
			{
				Type = type,
				OrderID = order.ID,
				DealID = deal,
				Symbol = order.Symbol,
				OrderType = order.Type,
				OrderState = order.State,
				Price = price != 0 ? price : order.PriceOpen,
				Volume = volume,
				PriceTrigger = order.StopLimit,
				PriceTakeProfit = order.TakeProfit,
			};
			_log($"transaction {trans}");
			_commander.MqlRequest(new MqlTransaction { Trans = trans, MqlTime = DateTime.UtcNow });
		}
	}
}
