/*
 * Connects trading, market-data and liquidation requests to the exchange's REST services and
 * websockets, and reports outcomes back through Connector.OnReceiveOrderMessageAsync.
 * Subscriptions are first recorded with AddSubscirber or RemoveSubscriber, and their bool result
 * decides whether a depth frame goes out. Margin, liquidation-price and order-cost math reads
 * BybitRiskInfo and SymbolInfo attached to positions and securities. State shared across calls
 * includes domLength, the three websockets, knownSymbols, liquidationHandlers and rebateInfo,
 * which RequestApiKeyAsync fills and GetRebateInfo hands out while connected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

using OBVENO.DataFeedsCore;
using OBVENO.DataFeedsCore.Futures;
using OBVENO.DataFeedsCore.Rebate;

using BRARIVIA.Attributes;
using BRARIVIA.Bybit.Messages;
using BRARIVIA.Bybit.Models;
using BRARIVIA.Bybit.Rest;
using BRARIVIA.Localization;

using Utils.Common;
using Utils.Common.Logging;
using Utils.Common.Network;

using static OBVENO.DataFeedsCore.Futures.OrderDepth;

using SecurityType = OBVENO.DataFeedsCore.SecType;

namespace BRARIVIA.Bybit
{
	public partial class BybitConnector : AsyncConnector<string, string>, ILiquidationFeed, IDataFeedConnector, ILoggerSource, IRebateProvider
	{
		/// <summary>
		/// Both flags register under the same ticker topic, but only the depth branch sends a
		/// socket frame, and only when AddSubscirber returns true; a MarketData-only request just
		/// records the subscriber.
		/// </summary>
		protected override async Task OnSubscribeMarketDataAsync(Security security, SubscriptionType subscriptionTypes)
		{
			// For Info.Name "BTCUSDT" the topic is "tickers.BTCUSDT".
			var topic = $"tickers.{security.Info.Name}";

			if (subscriptionTypes.HasFlag(SubscriptionType.MarketData))
			{
				AddSubscirber(SubscriptionType.MarketData, security, topic);
			}

			if (subscriptionTypes.HasFlag(SubscriptionType.MarketDepth))
			{
				if (AddSubscirber(SubscriptionType.MarketDepth, security, topic))
				{
					SendSubscribe(security.Info.Name);
				}
			}

			await Task.CompletedTask;
		}

		/// <summary>
		/// Any domLength other than Dom25 selects the Dom200 channel; the true argument marks a
		/// subscribe frame.
		/// </summary>
		private void SendSubscribe(string codeName)
		{
			if (domLength == BybitDomLength.Dom25)
			{
				SendSubscription(BybitWsSubscribe.Dom25(codeName, true));
			}
			else
			{
				SendSubscription(BybitWsSubscribe.Dom200(codeName, true));
			}
		}

		/// <summary>
		/// Uses the same domLength test as SendSubscribe, so it targets the channel that was
		/// subscribed as long as domLength has not changed in between.
		/// </summary>
		private void SendUnsubscribe(string codeName)
		{
			if (domLength == BybitDomLength.Dom25)
			{
				SendSubscription(BybitWsSubscribe.Dom25(codeName, false));
			}
			else
			{
				SendSubscription(BybitWsSubscribe.Dom200(codeName, false));
			}
		}

		protected override async Task OnUnsubscribeMarketDataAsync(Security security, SubscriptionType subscriptionTypes)
		{
			var topic = $"tickers.{security.Info.Name}";

			if (subscriptionTypes.HasFlag(SubscriptionType.MarketData))
			{
				RemoveSubscriber(SubscriptionType.MarketData, security, topic);
			}

			if (subscriptionTypes.HasFlag(SubscriptionType.MarketDepth))
			{
				// The unsubscribe frame is sent only when RemoveSubscriber returns true, mirroring
				// the subscribe path.
				if (RemoveSubscriber(SubscriptionType.MarketDepth, security, topic))
				{
					SendUnsubscribe(security.Info.Name);
				}
			}

			await Task.CompletedTask;
		}

		/// <summary>
		/// A null or false result from CreateOrderAsync returns with no message. True, or a
		/// NoSuchOrderException outside the stop-order case, ends in the Filled report below.
		/// </summary>
		protected override async Task OnRegisterOrderAsync(Order order)
		{
			try
			{
				if (!(await OrdersService.CreateOrderAsync(order)).GetValueOrDefault())
				{
					return;
				}
			}
			catch (NoSuchOrderException)
			{
				// A crypto stop order that is not algo is treated as accepted as a conditional
				// order and reported Pending instead of Filled.
				if (order.Security.Type == SecurityType.Crypto && order.IsStop && !order.IsAlgo)
				{
					// The order's own Type is changed before the message is built, so the message
					// and the order carry the conditional type.
					order.Type = Extensions.GetConditionalOrderType(order.Type);
					await Connector.OnReceiveOrderMessageAsync(order.TransactionId, new OrderMessage
					{
						Type = OrderMessageTypes.Executed,
						OrderType = order.Type,
						Status = OrderStates.Pending,
						Comment = LocalizationService.Instance["#Bybit_StopOrder"],
					});

					return;
				}
			}

			await Connector.OnReceiveOrderMessageAsync(order.TransactionId, new OrderMessage
			{
				Type = OrderMessageTypes.Executed,
				OrderType = order.Type,
				Status = OrderStates.Filled,
				Comment = LocalizationService.Instance["#BybitRest_Executed"]
			});
		}

		/// <summary>
		/// A null or false cancel result is reported as CannotCancel with Status Failed.
		/// </summary>
		protected override async Task OnCancelOrderAsync(Order order, long extId)
		{
			try
			{
				if (!(await OrdersService.CancelOrderAsync(order)).GetValueOrDefault())
				{
					await Connector.OnReceiveOrderMessageAsync(order.TransactionId, new OrderMessage
					{
						Type = OrderMessageTypes.CannotCancel,
						OrderType = order.Type,
						Status = OrderStates.Failed
					});
				}
				else
				{
					// A successful cancel is reported with Type Canceled and Status Canceled.
					await Connector.OnReceiveOrderMessageAsync(order.TransactionId, new OrderMessage
					{
						Type = OrderMessageTypes.Canceled,
						OrderType = order.Type,
						Status = OrderStates.Canceled
					});
				}
			}
			catch (NoSuchOrderException)
			{
				// Same stop-order test as in OnRegisterOrderAsync, so such orders are reported as
				// canceled with a conditional type.
				if (order.Security.Type == SecurityType.Crypto && order.IsStop && !order.IsAlgo)
				{
					order.Type = Extensions.GetConditionalOrderType(order.Type);
					await Connector.OnReceiveOrderMessageAsync(order.TransactionId, new OrderMessage
					{
						Type = OrderMessageTypes.Canceled,
						OrderType = order.Type,
						Status = OrderStates.Canceled,
						Comment = LocalizationService.Instance["#Bybit_StopOrder"],
					});

					return;
				}

				// This runs for any order that did not take the stop-order branch above, and
				// reports Status Failed.
				await Connector.OnReceiveOrderMessageAsync(order.TransactionId, new OrderMessage
				{
					Type = OrderMessageTypes.Canceled,
					OrderType = order.Type,
					Status = OrderStates.Failed
				});
			}
		}

		protected override async Task OnChangeMarginParametersAsync(Position position, bool? isolated, decimal? leverage)
		{
			// GetValueOrDefault turns a null isolated into false and a null leverage into 0 before
			// the service call.
			await PositionsService.ChangeMarginType(position, isolated.GetValueOrDefault(), leverage.GetValueOrDefault());
		}

		protected override async Task OnChangeIsolatedMarginAsync(Position position, decimal value)
		{
			await PositionsService.ChangeIsolatedMarginAsync(position, value);
		}

		/// <summary>
		/// Long liquidation price is entry × (1 − 1/leverage + maintenance margin) − extra margin /
		/// volume; short uses the mirrored signs. With entry 100, leverage 10 and MM 0.005: long
		/// 90.5, short 109.5; extra margin 10 on volume 2 moves the long to 85.5.
		/// </summary>
		public override decimal? CalcLiquidationPrice(Position position, decimal margin)
		{
			static decimal? CalcBuyPrice(Position position, decimal? marginDiff, decimal? leverageRatio, BybitRiskInfo info)
			{
				var entryPrice = position.AveragePrice;

				return entryPrice * (1 - leverageRatio + info.RiskLimit.MaintainMargin) - marginDiff / position.Volume;
			}

			static decimal? CalcSellPrice(Position position, decimal? marginDiff, decimal? leverageRatio, BybitRiskInfo info)
			{
				var entryPrice = position.AveragePrice;

				return entryPrice * (1 + leverageRatio - info.RiskLimit.MaintainMargin) + marginDiff / Math.Abs(position.Volume);
			}

			if (position is null)
			{
				throw new ArgumentNullException(nameof(position));
			}

			// Returns null for a non-Bybit risk object, a missing risk limit, or a flat position.
			if (position.Risk is not BybitRiskInfo info)
			{
				return null;
			}

			if (info.RiskLimit is null)
			{
				return null;
			}

			// marginDiff is the margin beyond the initial margin, which pushes the liquidation
			// price further from entry.
			var marginDiff = margin - info.InitialMargin;
			var leverageRatio = 1 / info.Leverage;

			if (position.Volume > 0)
			{
				return CalcBuyPrice(position, marginDiff, leverageRatio, info);
			}

			return position.Volume < 0 ? CalcSellPrice(position, marginDiff, leverageRatio, info) : null;
		}

		public override (decimal? min, decimal? max) CalcIsolatedMarginChangeRange(Position position)
		{
			if (position.Risk is not BybitRiskInfo info)
			{
				return (default, default);
			}

			if (position.Security.Parent is not SymbolInfo symbol)
			{
				return (default, default);
			}

			// Notional value, e.g. volume −2 at 100 gives 200.
			var sizeXEntryPrice = Math.Abs(position.Volume) * position.AveragePrice;
			// Long fees use (1 − 1/leverage), short fees (1 + 1/leverage). With notional 200,
			// leverage 10 and taker 0.0006, a long gives 200 × 0.9 × 0.0006 = 0.108. A flat
			// position yields null, which makes both bounds 0 below.
			var fees = position.Volume > 0
				? sizeXEntryPrice * (1 - (1 / info.Leverage)) * symbol.TakerFee
				: position.Volume < 0
					? sizeXEntryPrice * (1 + (1 / info.Leverage)) * symbol.TakerFee
					: default(decimal?);
			// With margin 25, initial margin 20 and fees 0.108: min = 200 − 25 − 0.108 = 174.892,
			// max = 25 − 20 − 0.108 = 4.892; both are clamped at zero.
			var min = Math.Max(decimal.Zero, (sizeXEntryPrice - info.Margin - fees).GetValueOrDefault());
			var max = Math.Max(decimal.Zero, (info.Margin - info.InitialMargin - fees).GetValueOrDefault());

			return (min, max);
		}

		/// <summary>
		/// Balance × leverage / market price, rounded down to the lot size. For example, balance
		/// 1000, leverage 5 and price 250 give 20. Returns null when there is no market price.
		/// </summary>
		private static decimal? CalcBaseVolume(Position position, decimal margin)
		{
			var marketPrice = position.Security.GetMarketPrice().GetValueOrDefault();

			if (marketPrice == decimal.Zero)
			{
				return null;
			}

			var balance = position.Portfolio.Balance;
			var leverage = position.Risk?.Leverage ?? decimal.One;

			return (balance * leverage / marketPrice).RoundDown(position.Security.LotSize).Normalize();
		}

		/// <summary>
		/// Returns null for a security without SymbolInfo, a symbol outside knownSymbols, or a zero
		/// price. Otherwise it returns the sum of initial margin, open fee and close fee.
		/// </summary>
		protected override decimal? OnCalcOrderCost(OrderTypes orderType, Position position, OrderDirections direction,
			decimal? limitPrice, decimal volume, out object detailing, bool giveDetailing = false)
		{
			detailing = default;

			if (position.Security.Parent is not SymbolInfo symbol)
			{
				return default;
			}

			var assetIsUsdt = IsUsdtInstrument(position);

			if (!assetIsUsdt)
			{
				return default;
			}

			// A limit price takes precedence; without one the market price is used, and a missing
			// market price becomes 0 and ends the call.
			var price = limitPrice ?? position.Security.GetMarketPrice().GetValueOrDefault();

			if (price == decimal.Zero)
			{
				return default;
			}

			// A position without risk info is priced at leverage 1.
			var leverage = position.Risk?.Leverage ?? decimal.One;

			decimal initialMargin, openFee, closeFee;

			if (assetIsUsdt)
			{
				initialMargin = OrderMath.MultiplyThenDivide(volume, price, leverage);
				openFee = OrderMath.MultiplyThenScale(volume, price, symbol.TakerFee);
				var entryPrice = OrderMath.ComputeSideRatio(direction, price, leverage);
				closeFee = OrderMath.MultiplyThenMultiply(volume, entryPrice, symbol.TakerFee);
			}
			else
			{
				initialMargin = OrderMath.DivideByProduct(volume, price, leverage);
				openFee = OrderMath.DivideThenMultiplyOffset(volume, price, symbol.TakerFee);
				var risk = position.Risk;
				decimal margin;

				if (risk?.IsIsolated == true)
				{
					margin = OrderMath.ScaleByDirection(direction, price, leverage);
				}
				else
				{
					var posValue = volume * price;
					margin = OrderMath.ScaleByDirectionWithFees(direction, volume, posValue, position.Portfolio.Balance, initialMargin, openFee);
				}

				closeFee = OrderMath.DivideThenMultiply(volume, margin, symbol.TakerFee);
			}

			// The breakdown is built only on request, with each part converted by ToQuoteMoney.
			if (giveDetailing)
			{
				var security = position.Security;
				detailing = new BybitOrderDetails
				{
					InitialMargin = security.ToQuoteMoney(initialMargin),
					OpenFee = security.ToQuoteMoney(openFee),
					CloseFee = security.ToQuoteMoney(closeFee)
				};
			}

			return OrderMath.AddThenAdd(initialMargin, openFee, closeFee);
		}

		/// <summary>
		/// Symbols in knownSymbols convert as given; all others pass the two currencies in swapped
		/// order.
		/// </summary>
		protected override decimal OnConvertCurrency(Security security, string currencyFrom, string currencyTo, decimal volume, decimal? limitPrice = null)
		{
			if (IsUsdtInstrument(security))
			{
				return base.OnConvertCurrency(security, currencyFrom, currencyTo, volume, limitPrice);
			}

			return base.OnConvertCurrency(security, currencyTo, currencyFrom, volume, limitPrice);

		}

		protected override ISecurityTradingOptions OnGetSecurityTradingOptions(Security security)
		{
			return tradingOptions;
		}

		#region SendMessage

		/// <summary>
		/// If any of the three sockets is disconnected, none of them is pinged.
		/// </summary>
		protected override void OnSendHeartbeat()
		{
			if (!dataWebSocket.IsConnected
				|| !privateLinearSocket.IsConnected
				|| !publicLinearSocket.IsConnected)
			{
				return;
			}

			SendPayload(BybitWsPing.Instance, dataWebSocket);
			SendPayload(BybitWsPing.Instance, privateLinearSocket);
			SendPayload(BybitWsPing.Instance, publicLinearSocket);
		}
		#endregion

		#region Helpers

		public bool IsUsdtInstrument(Position position) => IsUsdtInstrument(position.Security);
		public bool IsUsdtInstrument(Security security) => IsUsdtInstrument(security.Code);
		/// <summary>
		/// Membership in knownSymbols is tested by Security.Code, not Info.Name.
		/// </summary>
		public bool IsUsdtInstrument(string securityCode) => knownSymbols.Contains(securityCode);

		internal void StopSocket()
		{
			dataWebSocket?.Stop();
		}
		#endregion

		#region Latter

		#region Converts

		/// <summary>
		/// Splits off a four-character quote suffix, e.g. "BTCPERP" gives ("BTC", "PERP"). Any
		/// other suffix throws.
		/// </summary>
		private static (string Root, string Quote) ParseSymbolPair(string codeName)
		{
			if (codeName.EndsWith("USDT"))
			{
				// This strips the four-character quote, so "BTCUSDT" yields root "BTC".
				return (codeName[..^4], "USDT");
			}

			if (codeName.EndsWith("PERP"))
			{
				return (codeName[..^4], "PERP");
			}

			throw new ArgumentOutOfRangeException(nameof(codeName), $"Unrecognized symbol {codeName}");
		}
		#endregion

		#endregion

		#region Liquidations

		/// <summary>
		/// Handlers are stored in the liquidationHandlers delegate that EmitLiquidation invokes.
		/// </summary>
		public event Action<IEnumerable<Order>> NewLiquidations
		{
			add => liquidationHandlers += value;
			remove => liquidationHandlers -= value;
		}

		/// <summary>
		/// A null list means every known security. Because this is async void, the caller gets
		/// control back at the first await and cannot wait for the 100 ms-spaced frames to finish.
		/// </summary>
		public async void SubscribeToLiquidationData(IEnumerable<Security> securities = null)
		{
			foreach (var security in securities ?? Securities)
			{
				var topic = $"liquidation.{security.Info.Name}";

				AddSubscirber(SubscriptionType.Liquidation, security, topic);

				// With no dataWebSocket the subscriber is still recorded, but no frame is sent.
				dataWebSocket?.Send(BybitWsSubscribe.LiquidationSubscribe(security.Info.Name, true));

				await Task.Delay(100);
			}
		}

		public async void UnsubscribeFromLiquidationData(IEnumerable<Security> securities = null)
		{
			foreach (var security in securities ?? Securities)
			{
				var topic = $"liquidation.{security.Info.Name}";

				RemoveSubscriber(SubscriptionType.Liquidation, security, topic);

				dataWebSocket?.Send(BybitWsSubscribe.LiquidationSubscribe(security.Info.Name, false));

				await Task.Delay(100);
			}
		}

		/// <summary>
		/// Each liquidation becomes one finished market order that closes a position, with Unfilled
		/// 0, delivered as a one-item sequence.
		/// </summary>
		private void EmitLiquidation(BybitLiquidation liquidation)
		{
			var order = new Order
			{
				Security = GetSecurity(liquidation.Symbol),
				Price = liquidation.Price,
				Time = liquidation.Time,
				QuantityToFill = liquidation.Quantity,
				Direction = liquidation.Side.ToOrderDirections(),
				Unfilled = 0,
				IsClosePosition = true,
				State = OrderStates.Done,
				Type = OrderTypes.Market
			};

			liquidationHandlers?.Invoke(order.Yield());
		}
		#endregion

		#region Custom rebate info

		/// <summary>
		/// Returns null while disconnected, even if rebateInfo is set.
		/// </summary>
		public IRebateInfo GetRebateInfo()
		{
			if (!IsConnected)
			{
				return null;
			}

			return rebateInfo;
		}
		#endregion

		/// <summary>
		/// Result.Result is wrapped in a new BybitRebateInfo that replaces any earlier one.
		/// </summary>
		public async Task RequestApiKeyAsync()
		{
			var result = await Rest.PrivateRequest<ApiKeyResponseRoot>(new HttpRequestMessage
			{
				Method = HttpMethod.Get,
				RequestUri = Rest.BaseUri.WithPath(BybitWsApi.ApiKey)
			});

			rebateInfo = new BybitRebateInfo(this, result.Result);
		}

		#region Process http

		private void ProcessSymbols(IEnumerable<SymbolInfo> symbols)
		{
			// Symbols whose name ends in a digit are skipped, e.g. "ABC123"; an empty name would
			// throw on Name[^1].
			foreach (var symbol in symbols.Where(x => !char.IsDigit(x.Name[^1])))
			{
				ProcessSecurity(symbol.Name, $"{symbol.Name}@{Name}", symbol,
					(securityInfo, enable, security) =>
					{
						// Type and precision are set only when the callback's enable flag is true.
						if (enable)
						{
							security.Type = SecurityType.Crypto;
							security.Precision = new SecurityPrecision
							{
								Digits = securityInfo.Digits,
								PipSize = securityInfo.PipSize,
							};
						}
					});
			}
		}

		private void ProcessWallets(BybitWalletInfo[] balancesResponse)
		{
			foreach (var response in balancesResponse)
			{
				// The return leaves the whole loop, so wallets after one with a null Coin are not
				// processed.
				if (response.Coin is null)
				{
					LoggerHelper.LogWarn(this, "Coin is null");
					return;
				}

				var portfolioName = AppendPortfolio(response.Coin);

				ProcessPortfolio(response.Coin, portfolioName, portfolio =>
				{
				});
			}
		}
		#endregion
	}
}
