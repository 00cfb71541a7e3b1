/*
 * Maps Phemex products onto connector securities, keeps portfolios and positions in step, turns
 * contract order pushes into order or trade events, and sends HTTP requests and websocket
 * subscriptions. SecurityInit fills tick and lot sizes, tick cost and currencies according to the
 * product kind (spot, contract or perp). Unless TemporaryManager.Enabled is set, it also makes
 * sure the security has a portfolio and a position in each portfolio. SendOrderStatus sends
 * non-trade pushes to OrderChanged and trade pushes to ProcessTrade. SendRequestAsync rewraps
 * failures with the method and url, and SendWsSubscribeAsync sends each request over the newest
 * public socket.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using OBVENO.DataFeedsCore;
using Newtonsoft.Json;
using BRARIVIA.Phemex.Common;
using BRARIVIA.Phemex.RestMessages;
using BRARIVIA.Phemex.RestMessages.Enums;
using BRARIVIA.Phemex.RestMessages.Orders;
using BRARIVIA.Phemex.WsMessages;
using Security = OBVENO.DataFeedsCore.Security;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;
using BRARIVIA.Okx;
using BRARIVIA.Phemex.WsMessages.Pushes;
using Utils.Common;
using BRARIVIA.Phemex.WsMessages.Responses;
using BRARIVIA.Phemex.WsMessages.Requests;
using BRARIVIA.Phemex.AlgoOrders;
using BRARIVIA.Phemex.RestMessages.Enums.Enum;
using BRARIVIA.Phemex.WsMessages.Requests.Enums;
using BRARIVIA.Phemex.AlgoOrders.FuturesOcoOrder;
using System.Runtime.CompilerServices;
using Currencies = OBVENO.DataFeedsCore.Currencies;

namespace BRARIVIA.Phemex;

public partial class PhemexConnector : AsyncConnector<string, string>
	{
		#region Ws

		/// <summary>
		/// Pings only symbols of non-hedged positions that also match a known security's
		/// instrument, starting the pings 10 ms apart and then awaiting them all.
		/// </summary>
		public async Task PingAsync(IEnumerable<PositionP> positions)
		{
			var symbols = positions.Where(x => x.PosMode != PositionModes.Hedged).Select(x => x.Symbol).ToList();
			// Intersect yields distinct instruments, so two positions on one symbol produce a
			// single ping.
			var securities = Securities.Select(x => x.Instrument).Intersect(symbols).ToList();
			var tasks = new List<Task<int>>();
			foreach (var sec in securities)
			{
				await Task.Delay(10);
				tasks.Add(PingAsync(sec));
			}

			await Task.WhenAll(tasks);
		}
		#endregion

		#region Methods

		/// <summary>
		/// When correct is true the identity fields are rewritten from the product; Exchange is
		/// only filled if it is still null.
		/// </summary>
		public void SecurityInit(PhemexProductBase product, bool correct, Security security)
		{
			if (correct)
			{
			security.Code = security.Instrument = product.Symbol;
			security.Exchange ??= product.Type;
			security.Type = product.Type switch
			{
			SymbolTypes.Spot => SecType.Crypto,
			SymbolTypes.Contract or SymbolTypes.Perp => SecType.CryptoFutures,
			_ => throw new ArgumentException(ExceptionMessages.UnknownSymbolType + product.Type)
			};
			}

			// Spot uses the quote tick size of the spot product, while contract and perp use the
			// shared TickSize.
			var tick = product.Type switch
			{
			SymbolTypes.Spot => ((PhemexProduct)product).QuoteTickSize,
			SymbolTypes.Contract or SymbolTypes.Perp => product.TickSize,
			_ => throw new ArgumentException(ExceptionMessages.UnknownSymbolType + product.Type)
			};
			// The lot step comes from a different field per kind: base tick for spot, the numeric
			// LotSize rendered as a string for contract, QtyStepSize for perp.
			var lotSizes = product.Type switch
			{
			SymbolTypes.Spot => ((PhemexProduct)product).BaseTickSize,
			SymbolTypes.Contract => ((PhemexProduct)product).LotSize.ToString(),
			SymbolTypes.Perp => ((PhemexPerpProduct)product).QtyStepSize,
			_ => throw new ArgumentException(ExceptionMessages.UnknownSymbolType + product.Type)
			};
			security.TickSize = tick.StrToDecimal();
			security.LotSize = lotSizes.StrToDecimal();
			// The minimum order size is taken to be one lot step.
			security.LotMinSize = security.LotSize;
			// Tick cost is the tick size itself for spot, the contract size for contract, and 1
			// for perp.
			security.TickCost = product.Type switch
			{
				SymbolTypes.Spot => security.TickSize,
				SymbolTypes.Contract => ((PhemexProduct)product).ContractSize,
				SymbolTypes.Perp => 1
			};

			// A zero after parsing rejects the product, but fields set above already remain on the
			// security.
			if (security.TickSize == 0 || security.LotSize == 0)
			{
				throw new ArgumentException(ExceptionMessages.NullTickOrStepSizeInSecurity + product.Symbol);
			}
			security.BaseCurrency = product.Type switch
			{
				SymbolTypes.Spot => ((PhemexProduct)product).BaseCurrency,
				SymbolTypes.Contract => ((PhemexProduct)product).ContractUnderlyingAssets,
				SymbolTypes.Perp => ((PhemexPerpProduct)product).BaseCurrency,
				_ => throw new ArgumentException(ExceptionMessages.UnknownSymbolType + product.Type)
			};
            // Contract securities are quoted in their settle currency, the others in their quote
            // currency.
            security.QuoteCurrency = product.Type == SymbolTypes.Contract
                                        ? product.SettleCurrency
                                        : product.QuoteCurrency;
            // If the quote currency has no entry in _currencyScales, ccy stays at its default, so
            // the precision becomes 0.
            _currencyScales.TryGetValue(security.QuoteCurrency, out var ccy);
            security.QuoteCurrencyPrecision = ccy;

            security.Parent = product;

			if (!TemporaryManager.Enabled)
			{
				var portfolios = OnGetPortfolios(security).ToList();

				// Every security ends up with at least one portfolio, created here when none is
				// returned.
				if (!portfolios.Any())
				{
					portfolios.Add(InitPortfolio(security, true));
				}

				foreach (var portfolio in portfolios)
				{
					// The callback just returns the isNew flag it is given.
					ProcessPosition(portfolio.AccountID, security.Instrument, (isNew, _) => isNew);
				}

			}

		}

		/// <summary>
		/// Keys the portfolio by the account currency as both id and name; for example a balance of
		/// 1000 with 250 used gives 750 available and 750 buying power, at a fixed leverage of 1.
		/// </summary>
		public Task UpdateAccountData(AccountP acc)
		{
			ProcessPortfolio(acc.Currency, acc.Currency, t =>
			{
				t.Balance = acc.AccountBalanceRv.StrToDecimal();
				t.BalanceAvailable = acc.AccountBalanceRv.StrToDecimal() - acc.TotalUsedBalanceRv.StrToDecimal();
				t.BalancePower = t.BalanceAvailable ?? default;
				t.Leverage = 1;
				t.BlockedMargin = acc.TotalUsedBalanceRv.StrToDecimal();
				t.DepoName = acc.Currency;
				t.Currency = ParseCurrency(acc.Currency);
			});

			return Task.CompletedTask;
		}

		#endregion

		#region IV8/Orders

		/// <summary>
		/// First send to server and In endpoint "place" got response "NEW", but after it came same(but with orderstatus, exec type and etc.)  
		/// </summary>
		private Task SendOrderStatus(ContractOrder v)
		{
			// Raw Ep and Ev values are multiplied by the symbol's scales, so a PriceEp of
			// 123450000 with an Ep scale of 0.0001 logs 12345.
			var instrumentScales = _productsInfo[v.Symbol];
			this.LogDebug(MessageTemplates.USDContractActiveOrdersFrom, v.Symbol, v.OrderID, v.PriceEp * instrumentScales.Ep, v.ActionBy, v.Side);

			if (v.TradeType != PushResultType.Trade)
			{
				// Price falls back from Price to PriceRp to 0, and a missing StopPxEp becomes -1
				// times the scale, so a negative trigger price marks its absence.
				OrderChanged(new MyOrder
				{
					SecurityId = new() { SecurityCode = v.Symbol, Bloomberg = "", Cusip = "", Isin = "", Sedol = "" },
					Id = v.OrderID,
					ClientId = v.OrderID,
					Status = v.OrderStatus.ToOrderStatus(),
					ExecutionType = v.ExecStatus.ToExecutionType(),
					Price = v.Price != null ? (decimal)v.Price : v.PriceRp ?? 0,
					Volume = v.Qty ?? 0,
					CommissionCurrency = v.Currency,
					OrderCondition = v.Side.ToOrderCondition(),
					ActivationTime = v.TransactTimeNs?.FromUnixNs(),
					Time = v.TransactTimeNs?.FromUnixNs(),
					Comment = v.ActionDescription,
					Portfolio = new Portfolio() { Name = v.AccountId.ToString() },
					AvgPrice = (v.AvgTransactPriceEp ?? 0) * instrumentScales.Ep,
					TriggerPrice = (v.StopPxEp ?? -1) * instrumentScales.Ep,
					Balance = v.LeavesQty ?? 0,
					Commission = (v.CumFeeEv ?? 0) * instrumentScales.Ev,
				});

				return Task.CompletedTask;
			}
			else
			{
				var trade = new MyTrade
				{
					SecurityId = v.Symbol,
					OrderId = v.OrderID,
				};

				trade.Price = v.ExecPriceEp * instrumentScales.Ep;
				trade.Time = v.TransactTimeNs.FromUnixNs();
				trade.OrderDirection = v.Side == OrderSide.Buy ? OrderDirections.Buy : OrderDirections.Sell;
				trade.Volume = v.ExecQty;
				// The fee sign is flipped, so an ExecFeeEv of 50 with an Ev scale of 0.0001 gives
				// a commission of -0.005.
				trade.Commission = -v.ExecFeeEv * instrumentScales.Ev;
				trade.CommissionCurrency = v.Currency;

				// An existing portfolio with the currency-based name is used directly; otherwise
				// the trade is attached and processed inside the ProcessPortfolio callback.
				var portfolioName = GetPortfolioName(v.Currency, false);

				var portfolio = Portfolios.FirstOrDefault(p => p.Name == portfolioName);

				if (portfolio != null)
				{
					trade.Portfolio = portfolio;

					ProcessTrade(trade);

					return Task.CompletedTask;
				}

				ProcessPortfolio(portfolioName, portfolioName, p =>
				{
					trade.Portfolio = p;

					ProcessTrade(trade);
				});
				return Task.CompletedTask;
			}
		}

		#endregion

		#region Request/Response

		/// <summary>
		/// With auth the request is built by CreateRequest from the body, otherwise as a plain
		/// message; the JSON body is then attached in both cases.
		/// </summary>
		protected async Task<T> SendRequestAsync<T>(HttpMethod method, string endpoint, string? jsonContent,
			bool auth = true)
		{
			var request = auth
							? CreateRequest(method, endpoint, jsonContent)
							: new HttpRequestMessage(method, endpoint);
			if (!string.IsNullOrEmpty(jsonContent))
			{
				request.Content = new StringContent(jsonContent, Encoding.UTF8, "application/json");
			}
			var url = request.RequestUri.ToString();
			this.LogDebug(MessageTemplates.SendRequest, method.ToString(), url);
			try
			{
				var sw = Stopwatch.StartNew();
				var response = await _httpClient.SendAsync(request).ConfigureAwait(false);
				sw.Stop();

				// A 403 is thrown before the body is read and is caught by the first catch below,
				// which rewraps it with the send-failed prefix while keeping the status code.
				if (response.StatusCode == HttpStatusCode.Forbidden)
				{
					this.LogDebug(MessageTemplates.AccessDenied);
					throw new HttpRequestException(ExceptionMessages.AccessDenied, null, HttpStatusCode.Forbidden);
				}

				var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
				this.LogDebug(MessageTemplates.ReceiveRequest, method.ToString(), url, content, sw.ElapsedMilliseconds);

				// Deserialization errors and any other non-HTTP failure fall through to the
				// general catch, which reports the method and url.
				var result = JsonConvert.DeserializeObject<T>(content);
				this.LogDebug(MessageTemplates.DeserializeObject, result);
				return result;
			}
			catch (HttpRequestException e)
			{
				throw new HttpRequestException(ExceptionMessages.SendMessageFailed + e.Message, e, e.StatusCode);
			}
			catch (Exception e)
			{
				throw new Exception(string.Format(MessageTemplates.MethodWithUrlFailedWithError, method, url, e.Message), e);
			}
		}

		/// <summary>
		/// Check rest subscribes and send they
		/// </summary>
		public async void SendWsSubscribeAsync(Security security, SubscriptionType subTypes, bool subUnsub = true)
		{
			var smb = security.Instrument;
			var isPerp = ((PhemexProductBase)security.Parent).Type == SymbolTypes.Perp;
			foreach (SubscriptionType subType in subTypes.GetFlags())
			{
				// Books and Trades both map to the same depth request, so when both flags are set
				// only one depth subscription is sent.
				if (subType == SubscriptionType.Books && ((int)subTypes & (int)SubscriptionType.Trades) == (int)SubscriptionType.Trades)
				{
					continue;
				}

				WsReqTypes reqCode;
				switch (subType)
				{
					case SubscriptionType.Tick:
						reqCode = WsReqTypes.Ticks;
						break;
					case SubscriptionType.Books:
					case SubscriptionType.Trades:
						reqCode = WsReqTypes.Depth;
						break;
					default:
						throw new ArgumentOutOfRangeException(nameof(subType), subType, null);
				}

				// Unsubscribe requests use the code times 1000, for example 2 becomes 2000.
				var reqCodeCorrectly = subUnsub
										? (int)reqCode
										: (int)reqCode * 1000;

				#nullable disable
				WsRequest request = new WsRequest(reqCodeCorrectly);

				// The method name joins the base name for the kind, with the perp variant where
				// the product is perp, and the subscribe or unsubscribe tail.
				request.Method = $"{subType switch
								{
									SubscriptionType.Tick => isPerp ? PublicMethods.TickPerpSub : PublicMethods.TickSub,
									SubscriptionType.Books or SubscriptionType.Trades => isPerp ? PublicMethods.OrderbookPerpSub : PublicMethods.OrderbookSub,
									_ => throw new ArgumentOutOfRangeException(nameof(subType), subType, null)
								}}{(subUnsub ? PublicMethodsTails.Sub : PublicMethodsTails.Unsub)}";

				// A depth subscribe sends the symbol and true, while a depth unsubscribe sends no
				// parameters at all.
				request.Parameters = subType switch
									{
										SubscriptionType.Tick => new[] { smb },
										SubscriptionType.Books or SubscriptionType.Trades => subUnsub ? new object[] { smb, true } : Array.Empty<object>(),
										_ => throw new ArgumentOutOfRangeException(nameof(subType), subType, null)
									};

				// TrySubscribeTickAsync is only awaited for subscribe requests, not for
				// unsubscribes.
				if (subUnsub)
				{
					await TrySubscribeTickAsync(smb, request.Method);
				}

				// Requests always go over the last socket in _publicSockets, after waiting on
				// WaitWsRequestAsync for that socket.
				var restWs = _publicSockets[_publicSockets.Count - 1];

				await restWs.WaitWsRequestAsync();
				SendRequest(request, restWs);
			}
		}
		#endregion
	}
