/*
 * Converts Phemex product lists, public trade and depth pushes, spot wallet pushes, and order,
 * fill and position updates into the connector's securities, ticks, order books, portfolios,
 * orders, own trades and positions. Fields ending in Ep, Er or Ev are raw integers. They are
 * multiplied by per-symbol scales that ProcessProducts stores in _productsInfo, or by currency
 * scales read from _currencyScales. Products must therefore be loaded before scaled pushes for a
 * symbol arrive. Spot, contract and hedged messages each have their own order, trade and position
 * handlers. Each order and fill handler turns the exchange ids into a long key by the same rule.
 */
using OBVENO.DataFeedsCore;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using OBVENO.DataFeedsCore.Dom;
using BRARIVIA.Phemex.Common;
using BRARIVIA.Phemex.RestMessages;
using BRARIVIA.Phemex.WsMessages.Pushes;
using Utils.Common;
using Utils.Common.Logging;
using Utils.Common.Network;

namespace BRARIVIA.Phemex
{
	public partial class PhemexConnector : AsyncConnector<string, string>
	{
		/// <summary>
		/// Signs the request with HMAC-SHA256, keyed by the UTF-8 bytes of ApiSecret, over the path
		/// with every "/api" removed, then the query, then the expiry. For example, "/api/orders"
		/// is signed as "/orders" + query + expiry. The 32-byte hash is returned as 64 lowercase
		/// hex characters without dashes.
		/// </summary>
		private string ComputeSignature(string path, string query, string expiry)
		{
			string message = path.Replace("/api", string.Empty) + query + expiry;
			HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(ApiSecret));
			return BitConverter.ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(message))).Replace("-", string.Empty).ToLower();
		}

		/// <summary>
		/// Only logs each limiter delay; the flood protection keeps a burst of delays from filling
		/// the log.
		/// </summary>
		private void OnRateLimiterDelay(RateLimiter limiter, int delay)
		{
			LoggerHelper.LogWarnWithFloodProtection(this, $"Rate limiter delay: {delay}", null);
		}

		private void OnOrderRateLimiterDelay(RateLimiter limiter, int delay)
		{
			LoggerHelper.LogWarnWithFloodProtection(this, $"Order rate limiter delay: {delay}", null);
		}

		/// <summary>
		/// For each product, this maps its type to an exchange name and stores its price and ratio
		/// scales. It adds Ev for non-spot types, then hands the product to ProcessSecurity. An
		/// unknown type or settle currency throws and stops the loop, and products handled before
		/// it stay registered.
		/// </summary>
		private void ProcessProducts(IEnumerable<PhemexProductBase> products)
		{
			foreach (PhemexProductBase product in products)
			{
				string symbol = product.Symbol;
				string type = product.Type;
				// Perpetual symbols are registered in _amendEnabled before the type switch, so this entry is
				// added even if a later step throws.
				if (type == "Perpetual")
				{
					// TryAdd leaves an existing entry unchanged, so reloading products does not
					// reset a symbol already present.
					_amendEnabled.TryAdd(symbol, false);
				}
				string exchange;
				switch (type)
				{
				case "Spot":
					exchange = "PhemexSpot";
					break;
				case "Inverse":
					exchange = "PhemexInverse";
					break;
				case "Perpetual":
					exchange = "PhemexPerpetual";
					break;
				default:
					throw new ArgumentException("Unknown instrument type: " + type);
				}
				// Each scale is 10 to the power of minus the product's scale. A PriceScale of 4
				// gives Ep 0.0001, so a raw price of 300000000 reads as 30000. The entry is
				// replaced on every load.
				_productsInfo[symbol] = new InstrumentScales
				{
					Ep = (decimal)Math.Pow(10d, -product.PriceScale),
					Er = (decimal)Math.Pow(10d, -product.RatioScale)
				};
				// Spot instruments get no Ev. Other types need their settle currency in _currencyScales,
				// otherwise loading stops with KeyNotFoundException.
				if (type != "Spot")
				{
					if (!_currencyScales.TryGetValue(product.SettleCurrency, out decimal valueScale))
					{
						throw new KeyNotFoundException("Unknown settle currency: " + product.SettleCurrency);
					}
					_productsInfo[symbol].Ev = valueScale;
				}
				// The security is processed under the symbol and under "symbol@exchange", for
				// example "BTCUSD@PhemexInverse". The exchange local is declared inside the loop,
				// so each lambda captures the value for its own product.
				ProcessSecurity(symbol, symbol + "@" + exchange, product, (PhemexProductBase p, bool isNew, Security security) => FillSecurity(p, isNew, security, exchange));
			}
		}

		/// <summary>
		/// Picks the quote or base currency and builds the portfolio id, with the spot flag set
		/// only for PhemexSpot securities. result starts as a new Portfolio and is replaced by the
		/// one ProcessPortfolio passes to the callback, whose balance is reset to 0.
		/// </summary>
		private Portfolio CreatePortfolio(Security security, bool useQuoteCurrency)
		{
			string currency = useQuoteCurrency ? security.QuoteCurrency : security.BaseCurrency;
			string portfolioId = GetPortfolioId(currency, security.Exchange == "PhemexSpot");
			Portfolio result = new Portfolio();
			ProcessPortfolio(portfolioId, portfolioId, delegate (Portfolio p)
			{
				p.Balance = 0m;
				result = p;
			});
			return result;
		}

		/// <summary>
		/// data is laid out as [0] timestamp in nanoseconds, [1] side string, [2] raw price and [3]
		/// raw volume. scales.Item1 scales the price and Item2 scales the volume. data[0] must box
		/// a long, because unboxing any other type throws InvalidCastException.
		/// </summary>
		private void ProcessTrade(string securityId, (decimal, decimal) scales, object[] data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}
			long timestamp = (long)data[0];
			DateTime time = PhemexExtensions.FromUnixNs(timestamp);
			decimal price = PhemexExtensions.ObjToDecimal(data[2]) * scales.Item1;
			decimal volume = PhemexExtensions.ObjToDecimal(data[3]) * scales.Item2;
			// A zero price or volume after scaling is rejected before any tick is emitted.
			if (price == 0m || volume == 0m)
			{
				throw new ArgumentOutOfRangeException();
			}
			TradeDirection tradeDirection;
			switch (data[1] as string)
			{
			case "Buy":
				tradeDirection = TradeDirection.Buy;
				break;
			case "Sell":
				tradeDirection = TradeDirection.Sell;
				break;
			default:
				throw new ArgumentOutOfRangeException($"Unknown trade direction '{data[1]}'");
			}
			ProcessTick(securityId, timestamp, time, tradeDirection, price, volume, string.Empty, decimal.Zero);
		}

		/// <summary>
		/// Prefers Book and falls back to BookP. If both are null, the dereference throws, and like
		/// any other error here it is logged by the catch and not rethrown. One bad message
		/// therefore does not stop later depth pushes.
		/// </summary>
		private void ProcessDepth(string securityId, (decimal, decimal) scales, WsDepthPush depth)
		{
			try
			{
				// A snapshot clears this security's book, and only it, before the new levels are
				// tracked.
				if (depth.Type == "snapshot")
				{
					_domBuilder.Clear(securityId);
				}
				DateTime time = PhemexExtensions.FromUnixNs(depth.Timestamp);
				// Changes are opened after any snapshot clear, so the tracker diffs the new levels
				// against an empty book. For an incremental update it diffs against the existing
				// levels.
				DomBuilder.DomChangesTracker tracker = _domBuilder.BeginChanges(securityId);
				Book book = depth.Book;
				BookP bookP = depth.BookP;
				List<MarketDepth> depths = new List<MarketDepth>();
				if (book != null)
				{
					if (book.Bids != null)
					{
						depths.AddRange(CreateMarketDepths(book.Bids, MarketDataType.Bid, time, scales));
					}
					if (book.Asks != null)
					{
						depths.AddRange(CreateMarketDepths(book.Asks, MarketDataType.Ask, time, scales));
					}
				}
				else
				{
					if (bookP.Bids != null)
					{
						depths.AddRange(CreateMarketDepths(bookP.Bids, MarketDataType.Bid, time, scales));
					}
					if (bookP.Asks != null)
					{
						depths.AddRange(CreateMarketDepths(bookP.Asks, MarketDataType.Ask, time, scales));
					}
				}
				foreach (MarketDepth item in depths)
				{
					tracker.TrackChange(item);
				}
				var changes = tracker.GetChanges();
				// The lambda ignores its Security argument and returns the same change set.
				ProcessMarketDepths(securityId, (Security s) => changes);
				// Best bid and ask are forwarded separately, and only when the tracker reports a
				// new value for that side.
				if (tracker.NewBestBid != null)
				{
					ProcessBestBidAsk(securityId, tracker.NewBestBid);
				}
				if (tracker.NewBestAsk != null)
				{
					ProcessBestBidAsk(securityId, tracker.NewBestAsk);
				}
			}
			catch (Exception ex)
			{
				LoggerHelper.LogError(this, "Market depth message processing error: " + ex.Message, ex, true);
			}
		}

		/// <summary>
		/// Each row is read as [price, volume], and rows of any element type are converted through
		/// ObjToDecimal. For example, row [305000, 2] with scales (0.01, 1) becomes price 3050 and
		/// volume 2.
		/// </summary>
		private List<MarketDepth> CreateMarketDepths<T>(T[][] rows, MarketDataType type, DateTime time, (decimal, decimal) scales)
		{
			return (from r in rows
				select new MarketDepth
				{
					Price = PhemexExtensions.ObjToDecimal(r[0]) * scales.Item1,
					Volume = PhemexExtensions.ObjToDecimal(r[1]) * scales.Item2,
					Type = type,
					Time = time
				}).ToList();
		}

		/// <summary>
		/// Enum.TryParse here is case-sensitive. An unknown symbol yields default(Currencies), the
		/// enum's zero value, with no error.
		/// </summary>
		private Currencies ParseCurrency(string symbol)
		{
			if (Enum.TryParse<Currencies>(symbol, out var result))
			{
				return result;
			}
			return default;
		}

		/// <summary>
		/// Builds a fallback order key from orderId followed by symbol. Math.Abs throws
		/// OverflowException if the hash is int.MinValue.
		/// </summary>
		private long GetHashOrderId(string orderId, string symbol)
		{
			return Math.Abs((orderId + symbol).GetHashCode());
		}

		/// <summary>
		/// A currency missing from _currencyScales is only warned about, and the wallet is skipped.
		/// Balance holds free plus locked funds. For example, BalanceEv 1000, locked 200 + 50 and
		/// scale 0.01 give Balance 12.5 and BlockedMargin 2.5.
		/// </summary>
		private void ProcessSpotWallet(WsSpotWallet data)
		{
			string portfolioId = GetPortfolioId(data.Currency, true);
			if (!_currencyScales.TryGetValue(data.Currency, out var valueScale))
			{
				LoggerHelper.LogWarn(this, "Failed to retrieve currency '" + data.Currency + "' from Phemex instruments");
				return;
			}
			decimal balance = data.BalanceEv * valueScale;
			decimal locked = (data.LockedTradingBalanceEv + data.LockedWithdrawEv) * valueScale;
			ProcessPortfolio(portfolioId, portfolioId, delegate(Portfolio p)
			{
				p.Balance = balance + locked;
				p.BlockedMargin = locked;
			});
		}

		/// <summary>
		/// Leverage from 1 to 50 in steps of 0.01; the same bounds and step feed the section
		/// helper.
		/// </summary>
		private ExchangeMetadata CreateExchangeMetadata()
		{
			return new ExchangeMetadata
			{
				LeverageIncrement = 0.01m, 
				LeverageRange = (1m, 50m), 
				LeverageSections = SectionsHelper.GetSections(1m, 50m, 0.01m, null)
			};
		}

		/// <summary>
		/// Wallets are handled first, so the quote-currency portfolio that ProcessSpotOrder
		/// requires can be registered before the open and closed orders and then the fills are
		/// handled.
		/// </summary>
		private void ProcessSpotPush(WsSpotPush data)
		{
			foreach (WsSpotWallet wallet in data.Wallets)
			{
				ProcessSpotWallet(wallet);
			}
			foreach (SpotOrder open in data.Orders.Open)
			{
				ProcessSpotOrder(open);
			}
			foreach (SpotOrder closed in data.Orders.Closed)
			{
				ProcessSpotOrder(closed);
			}
			foreach (SpotTrade fill in data.Orders.Fills)
			{
				ProcessSpotTrade(fill);
			}
		}

		private void ProcessSpotTrade(SpotTrade trade)
		{
			// An all-digit ClOrdID becomes the key, so "12345" gives 12345, and GetValueOrDefault
			// turns a null parse result into 0. Any other id uses the absolute string hash. A null
			// ClOrdID reaches All first, which throws.
			long clientId = trade.ClOrdID.All(char.IsDigit) ? trade.ClOrdID.ToInt64(NumberStyles.Integer, null).GetValueOrDefault() : Math.Abs(trade.ClOrdID.GetHashCode());
			// An empty ClOrdID passes the digit check but is then replaced by the hash of OrderID
			// plus Symbol.
			long orderId = string.IsNullOrEmpty(trade.ClOrdID) ? GetHashOrderId(trade.OrderID, trade.Symbol) : clientId;
			var scales = GetScales(trade.Symbol);
			ProcessMyTrade(orderId, trade.ExecID, delegate(MyTrade v)
			{
				v.AccountID = _accountId;
				v.Commission = 0m;
				v.CommissionCurrency = "USDT";
				decimal quantity = PhemexExtensions.ObjToDecimal(trade.ExecBaseQtyRq) * scales.Er;
				v.Time = trade.TransactTimeNs.FromUnixNs();
				v.OrderDirection = trade.Side == "Sell" ? OrderDirections.Sell : OrderDirections.Buy;
				// Spot fills attach to the portfolio whose AccountID equals _accountId. Quantity
				// and price are scaled by Er and Ep, while ExecValueRv is taken unscaled.
				v.Portfolio = Portfolios.FirstOrDefault((Portfolio p) => p.AccountID == _accountId);
				v.Volume = quantity;
				v.Price = PhemexExtensions.ObjToDecimal(trade.ExecPriceRp) * scales.Ep;
				v.Value = PhemexExtensions.ObjToDecimal(trade.ExecValueRv);
			});
		}

		private void ProcessContractTrade(ContractOrder data)
		{
			long clientId = data.ClOrdID.All(char.IsDigit) ? data.ClOrdID.ToInt64(NumberStyles.Integer, null).GetValueOrDefault() : Math.Abs(data.ClOrdID.GetHashCode());
			long orderId = string.IsNullOrEmpty(data.ClOrdID) ? GetHashOrderId(data.OrderID, data.Symbol) : clientId;
			// The indexer throws KeyNotFoundException for a symbol whose products were not loaded.
			InstrumentScales scales = _productsInfo[data.Symbol];
			ProcessMyTrade(orderId, data.ExecID, delegate(MyTrade v)
			{
				string portfolioId = GetPortfolioId(data.Currency, false);
				v.AccountID = portfolioId;
				v.Commission = 0m;
				v.CommissionCurrency = "USDT";
				v.Time = data.TransactTimeNs.FromUnixNs();
				v.OrderDirection = data.Side == "Sell" ? OrderDirections.Sell : OrderDirections.Buy;
				v.Portfolio = Portfolios.FirstOrDefault((Portfolio p) => p.AccountID == portfolioId);
				// Volume is taken unscaled while the price is scaled by Ep. Value is their
				// product: ExecQty 10 and ExecPriceEp 300000000 with Ep 0.0001 give price 30000
				// and value 300000.
				v.Volume = PhemexExtensions.ObjToDecimal(data.ExecQty);
				v.Price = data.ExecPriceEp * scales.Ep;
				v.Value = v.Volume * v.Price;
			});
		}

		/// <summary>
		/// Hedged fills carry real-valued Rp prices, so no instrument scales are applied. The time
		/// comes from ActionTimeNs, and the account is the non-spot portfolio of the order's
		/// currency.
		/// </summary>
		private void ProcessHedgedTrade(OrderP data)
		{
			long clientId = data.ClOrdID.All(char.IsDigit) ? data.ClOrdID.ToInt64(NumberStyles.Integer, null).GetValueOrDefault() : Math.Abs(data.ClOrdID.GetHashCode());
			long orderId = string.IsNullOrEmpty(data.ClOrdID) ? GetHashOrderId(data.OrderID, data.Symbol) : clientId;
			ProcessMyTrade(orderId, data.ExecID, delegate(MyTrade v)
			{
				string portfolioId = GetPortfolioId(data.Currency, false);
				v.AccountID = portfolioId;
				v.Commission = 0m;
				v.CommissionCurrency = "USDT";
				v.Time = data.ActionTimeNs.FromUnixNs();
				v.OrderDirection = data.Side == "Sell" ? OrderDirections.Sell : OrderDirections.Buy;
				v.Portfolio = Portfolios.FirstOrDefault((Portfolio p) => p.AccountID == portfolioId);
				v.Volume = PhemexExtensions.ObjToDecimal(data.ExecQty);
				v.Price = PhemexExtensions.ObjToDecimal(data.ExecPriceRp);
				v.Value = v.Volume * v.Price;
			});
		}

		/// <summary>
		/// An unknown symbol is logged and ignored. A known symbol without a portfolio throws. The
		/// position is booked on the first portfolio OnGetPortfolios returns.
		/// </summary>
		private void ProcessContractPosition(ContractPosition position)
		{
			Security? security = Securities.FirstOrDefault((Security p) => p.SecurityId == position.Symbol);
			if (security == null)
			{
				LoggerHelper.LogInfo(this, "Security '" + position.Symbol + "' does not existed");
				return;
			}
			Portfolio? portfolio = OnGetPortfolios(security).FirstOrDefault();
			if (portfolio == null)
			{
				throw new NullReferenceException("Portfolio '" + position.Symbol + "' does not existed");
			}
			InstrumentScales scales = _productsInfo[position.Symbol];
			string accountId = portfolio.AccountID;
			// A Sell side is stored as a negative size: Size 5 on Sell becomes -5.
			decimal linear = position.Side == "Sell" ? -position.Size : position.Size;
			decimal entryPrice = position.AvgEntryPriceEp * scales.Ep;
			decimal liquidationPrice = position.LiquidationPriceEp * scales.Ep;
			// The realised PnL is scaled by Ev, which ProcessProducts sets only for non-spot
			// symbols.
			decimal pnl = position.CurTermRealisedPnlEv * scales.Ev;
			ProcessPosition(accountId, security.Instrument, delegate(bool _, ISecurityPositionManager al)
			{
				// The signed size, the entry price, the realised profit and the liquidation price.
				al.Update(volume: linear, averagePrice: entryPrice, closedPnL: pnl, riskInfo: new RiskInfo { LiquidationPrice = liquidationPrice });
				return true;
			});
		}

		private void ProcessHedgedPosition(PositionP position)
		{
			Security? security = Securities.FirstOrDefault((Security p) => p.SecurityId == position.Symbol);
			if (security == null)
			{
				LoggerHelper.LogInfo(this, "Security '" + position.Symbol + "' does not existed");
				return;
			}
			Portfolio? portfolio = OnGetPortfolios(security).FirstOrDefault();
			if (portfolio == null)
			{
				throw new NullReferenceException("Portfolio '" + position.Symbol + "' does not existed");
			}
			string accountId = portfolio.AccountID;
			// Hedged positions arrive as strings already in real units, so they are parsed and not
			// scaled. Sell negates the size here too.
			decimal size = PhemexExtensions.StrToDecimal(position.Size);
			if (position.Side == "Sell")
			{
				size = -size;
			}
			decimal entryPrice = PhemexExtensions.StrToDecimal(position.AvgEntryPriceRp);
			decimal liquidationPrice = PhemexExtensions.StrToDecimal(position.LiquidationPriceRp);
			decimal pnl = PhemexExtensions.StrToDecimal(position.CurTermRealisedPnlRv);
			ProcessPosition(accountId, security.Instrument, delegate(bool _, ISecurityPositionManager al)
			{
				al.Update(volume: size, averagePrice: entryPrice, closedPnL: pnl, riskInfo: new RiskInfo { LiquidationPrice = liquidationPrice });
				return true;
			});
		}

		private void ProcessContractOrder(ContractOrder data)
		{
			string symbol = data.Symbol;
			var scales = GetScales(symbol);
			string portfolioId = GetPortfolioId(data.Currency, false);
			// When no portfolio matches the currency, one is created from the security's quote
			// currency and portfolioId is used as the account. If the symbol has no security,
			// CreatePortfolio receives null and throws.
			string? accountId = Portfolios.FirstOrDefault((Portfolio p) => p.AccountID == portfolioId)?.AccountID;
			if (accountId == null)
			{
				Security? security = Securities.FirstOrDefault((Security p) => p.SecurityId == symbol);
				CreatePortfolio(security, true);
				accountId = portfolioId;
			}
			string orderId = data.OrderID;
			long clientId = data.ClOrdID.All(char.IsDigit) ? data.ClOrdID.ToInt64(NumberStyles.Integer, null).GetValueOrDefault() : Math.Abs(data.ClOrdID.GetHashCode());
			long id = string.IsNullOrEmpty(data.ClOrdID) ? GetHashOrderId(orderId, symbol) : clientId;
			ProcessOrder(accountId, symbol, id, delegate(bool isPartial, Order order)
			{
				// Balance is the remaining quantity times Ep, while QuantityToFill and Unfilled
				// below stay in raw quantity units. Commission is CumValueEv scaled by Er.
				order.Balance = (PhemexExtensions.ObjToDecimal(data.OrderQty) - PhemexExtensions.ObjToDecimal(data.CumQty)) * scales.Ep;
				order.Commission = data.CumValueEv * scales.Er;
				order.CommissionCurrency = portfolioId;
				order.State = OrderStates.Active;
				order.Price = data.PriceEp * scales.Ep;
				order.QuantityToFill = PhemexExtensions.ObjToDecimal(data.OrderQty);
				order.Unfilled = order.QuantityToFill - PhemexExtensions.ObjToDecimal(data.CumQty);
				// The order time is updated only when the callback reports a partial update.
				if (isPartial)
				{
					order.Time = data.TransactTimeNs.FromUnixNs();
				}
			});
		}

		private void ProcessSpotOrder(SpotOrder data)
		{
			string symbol = data.Symbol;
			var scales = GetScales(symbol);
			// The quote portfolio id is recomputed for each portfolio compared. A missing quote
			// portfolio throws KeyNotFoundException instead of creating one as contract orders do.
			string? asset = Portfolios.FirstOrDefault((Portfolio p) => p.AccountID == GetPortfolioId(data.QuoteCurrency, true))?.AccountID;
			if (asset == null)
			{
				throw new KeyNotFoundException("Failed to find portfolio with name=" + data.QuoteCurrency + " in connector");
			}
			string orderId = data.OrderID;
			long clientId = data.ClOrdID.All(char.IsDigit) ? data.ClOrdID.ToInt64(NumberStyles.Integer, null).GetValueOrDefault() : Math.Abs(data.ClOrdID.GetHashCode());
			long id = string.IsNullOrEmpty(data.ClOrdID) ? GetHashOrderId(orderId, symbol) : clientId;
			ProcessOrder(asset, symbol, id, delegate(bool isPartial, Order order)
			{
				decimal remaining = PhemexExtensions.ObjToDecimal(data.OrderQtyRq) - PhemexExtensions.ObjToDecimal(data.CumQtyRq);
				decimal cumulativeValue = PhemexExtensions.ObjToDecimal(data.CumValueRv);
				DateTime updateTimeNs = data.TransactTimeNs.FromUnixNs();
				decimal orderQuantity = PhemexExtensions.ObjToDecimal(data.OrderQtyRq);
				decimal price = PhemexExtensions.ObjToDecimal(data.PriceRp);
				decimal executedQuantity = PhemexExtensions.ObjToDecimal(data.CumQtyRq);
				order.Balance = remaining * scales.Er;
				order.Commission = cumulativeValue * scales.Er;
				order.CommissionCurrency = data.QuoteCurrency;
				order.State = OrderStates.Active;
				order.Price = price * scales.Ep;
				order.QuantityToFill = orderQuantity;
				// What is left is OrderQtyRq minus CumQtyRq: 5 − 2 leaves 3.
				order.Unfilled = order.QuantityToFill - executedQuantity;
				if (isPartial)
				{
					order.Time = updateTimeNs;
				}
			});
		}

		/// <summary>
		/// Hedged orders carry real-valued Rv and Rp fields, so quantities, commission and price
		/// are used as parsed without scales. A missing currency portfolio throws.
		/// </summary>
		private void ProcessHedgedOrder(OrderP data)
		{
			string symbol = data.Symbol;
			string portfolioId = GetPortfolioId(data.Currency, false);
			string? asset = Portfolios.FirstOrDefault((Portfolio p) => p.AccountID == portfolioId)?.AccountID;
			if (asset == null)
			{
				throw new KeyNotFoundException("Failed to find portfolio with name=" + data.Currency + " in connector");
			}
			string orderId = data.OrderID;
			long clientId = data.ClOrdID.All(char.IsDigit) ? data.ClOrdID.ToInt64(NumberStyles.Integer, null).GetValueOrDefault() : Math.Abs(data.ClOrdID.GetHashCode());
			long id = string.IsNullOrEmpty(data.ClOrdID) ? GetHashOrderId(orderId, symbol) : clientId;
			ProcessOrder(asset, symbol, id, delegate(bool isPartial, Order order)
			{
				order.Balance = PhemexExtensions.ObjToDecimal(data.OrderQty) - PhemexExtensions.ObjToDecimal(data.CumQty);
				order.Commission = PhemexExtensions.ObjToDecimal(data.CumValueRv);
				order.CommissionCurrency = portfolioId;
				order.State = OrderStates.Active;
				order.Price = PhemexExtensions.ObjToDecimal(data.PriceRp);
				order.QuantityToFill = PhemexExtensions.ObjToDecimal(data.OrderQty);
				order.Unfilled = order.QuantityToFill - PhemexExtensions.ObjToDecimal(data.CumQty);
				if (isPartial)
				{
					order.Time = data.TransactTimeNs.FromUnixNs();
				}
			});
		}
	}
}
