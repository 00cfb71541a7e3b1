/*
 * Async state machines and small capture classes behind the connector's account sync, futures,
 * balances, order placing, security search and hourly session polling. Each state machine struct
 * keeps its progress in State: -1 while running, 0 or 1 while suspended at an await, and -2 once
 * finished. While suspended, the pending awaiter is parked in a field, and the run ends through
 * Builder.SetResult or Builder.SetException. The classes hold values captured by delegates given
 * to ProcessPortfolio, ProcessPosition and LINQ queries, so every call through one instance's
 * delegates shares the same fields.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using OBVENO.DataFeedsCore;
using BRARIVIA.Whitebit.RestMessages;
using BRARIVIA.Whitebit.WsMessages.Enums;
using BRARIVIA.Whitebit.WsMessages.Pushes;
using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Logging;
using Security = OBVENO.DataFeedsCore.Security;

namespace BRARIVIA.Whitebit;

public partial class WhitebitConnector : AsyncConnector<string, string>
{
	private partial struct AccountSyncStateMachine : IAsyncStateMachine
	{
		void IAsyncStateMachine.MoveNext()
		{
			// State 0 resumes after the account-info request, 1 resumes after the thread switch,
			// and any other value starts from the beginning.
			int state     = State;
			WhitebitConnector connector = Connector;
			try
			{
				SynchronizationContextAwaiter threadAwaiter;
				if (state != 1)
				{
					TaskAwaiter<AccountInfoResponse> infoAwaiter;
					if (state != 0)
					{
						infoAwaiter = connector.GetAccountInfoAsync().GetAwaiter();
						if (!infoAwaiter.IsCompleted)
						{
							state            = (State = 0);
							accountAwaiter = infoAwaiter;
							// Returning here leaves MoveNext with State 0, and the builder calls
							// MoveNext again when the request completes, which enters the else
							// branch below.
							Builder.AwaitUnsafeOnCompleted(ref infoAwaiter, ref this);
							return;
						}
					}
					else
					{
						infoAwaiter        = accountAwaiter;
						accountAwaiter = default(TaskAwaiter<AccountInfoResponse>);
						state            = (State = -1);
					}

					// GetResult rethrows a faulted request, which reaches the outer catch and
					// faults the task this machine completes.
					AccountInfoResponse result = infoAwaiter.GetResult();
					// A non-null Code marks an error reply, which is thrown before leverage is
					// assigned, so a failed call leaves the stored leverage unchanged.
					if (result.Code != null)
					{
						string errorString = WhitebitExtensions.GetErrorString(result);
						throw new HttpRequestException($"AccountInfo error: {errorString}");
					}

					connector.leverage = result.Leverage;
					// Leverage is stored first, then control moves to the connector thread, so
					// every portfolio and position update below runs on that thread.
					threadAwaiter = connector.SwitchToConnectorThreadAsync().GetAwaiter();
					if (!threadAwaiter.IsCompleted)
					{
						state            = (State = 1);
						contextAwaiter = threadAwaiter;
						Builder.AwaitOnCompleted(ref threadAwaiter, ref this);
						return;
					}
				}
				else
				{
					threadAwaiter       = contextAwaiter;
					contextAwaiter = default(SynchronizationContextAwaiter);
					state            = (State = -1);
				}

				threadAwaiter.GetResult();
				// The filter delegate is created on first use and kept in
				// DelegateCache.PortfolioFilter, so later syncs reuse it; only portfolios it
				// accepts get UpdateBalancePower.
				foreach (Portfolio portfolio in connector.Portfolios.Where(DelegateCache.PortfolioFilter ?? (DelegateCache.PortfolioFilter = DelegateCache.Instance.ContainsAccountMarker)))
				{
					connector.ProcessPortfolio(portfolio.AccountID, portfolio.AccountID, connector.UpdateBalancePower);
				}

				foreach (Security security in connector.Securities)
				{
					foreach (Portfolio portfolio in connector.OnGetPortfolios(security))
					{
						// Every portfolio of every security gets its position updated with 0 as
						// the first argument and null for all the others.
						connector.ProcessPosition(portfolio.AccountID, security.Code, (bool isNew, ISecurityPositionManager manager) => manager.Update(0m, null, null, null, null, null, null));
					}
				}
			}
			catch (Exception exception)
			{
				// Setting -2 before SetException marks the machine as finished, so a completed run
				// cannot resume.
				State = -2;
				Builder.SetException(exception);
				return;
			}

			State = -2;
			Builder.SetResult();
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			Builder.SetStateMachine(stateMachine);
		}
	}

	private sealed class PositionFilter
	{
		public List<string>                  ExcludedCodes;

		public AwaitingPositions             Context;

		public Func<Position, bool>          CachedFilter;

		internal bool IsNotExcluded(Position p)
		{
			// A position is kept only with nonzero volume and a code absent from ExcludedCodes;
			// volume 3 with an unlisted code passes, volume 0 never does.
			return p.Volume != 0m && !ExcludedCodes.Contains(p.Security.Code);
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private partial struct FuturesStateMachine : IAsyncStateMachine
	{
		public int   State;

		public AsyncTaskMethodBuilder Builder;

		public WhitebitConnector Connector;

		/// <summary>
		/// Kept in a field so the futures reply survives a suspension of the machine.
		/// </summary>
		private FuturesResponse futuresResponse;

		private TaskAwaiter<FuturesResponse> futuresAwaiter;

		private SynchronizationContextAwaiter contextAwaiter;

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			Builder.SetStateMachine(stateMachine);
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private partial struct BalancesStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder<Dictionary<string, decimal>> Builder;

		public WhitebitConnector Connector;

		/// <summary>
		/// Holds the balances awaiter while the machine is suspended, so the dictionary result can
		/// be read on resume.
		/// </summary>
		private ConfiguredTaskAwaitable<Dictionary<string, decimal>>.ConfiguredTaskAwaiter configuredAwaiter;

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			Builder.SetStateMachine(stateMachine);
		}
	}

	private sealed class PositionContext
	{
		public PositionInfo         PositionData;

		public WhitebitConnector    Connector;

		public decimal              LiquidationPrice;

		public decimal              UnrealizedPnl;

		public decimal              Equity;

		public decimal              Available;

		public string               PortfolioId;

		public Func<Position, bool> PositionPredicate;

		internal bool MatchesMarket(Security s)
		{
			return s.Code == PositionData.Market;
		}

		internal bool UpdatePosition(bool isNew, ISecurityPositionManager manager)
		{
			// A position without risk data starts from CreateMarginSettings, and the update is
			// written to the result of Clone rather than to the risk object already attached.
			PositionRisk risk = (PositionRisk)manager.Position.Risk ?? Connector.CreateMarginSettings();
			PositionRisk updatedRisk = risk.Clone();
			updatedRisk.LiquidationPrice = LiquidationPrice;
			updatedRisk.Margin           = PositionData.Margin.StrToDecimal();
			updatedRisk.Leverage         = Connector.leverage;
			manager.Position.Parent        = PositionData;
			manager.Position.UnrealizedPnL = UnrealizedPnl;
			// Equity goes in both the first and the sixth argument; the call's bool result is
			// returned to ProcessPosition.
			return manager.Update(Equity, Available, UnrealizedPnl, null, null, Equity, updatedRisk);
		}

		internal void RecalculateAvailableBalance(Portfolio p)
		{
			// The predicate is built from MatchesPortfolio on first call and reused by later calls
			// on the same context.
			List<Position> positions = Connector.Positions.Where(PositionPredicate ?? (PositionPredicate = MatchesPortfolio)).ToList();
			if (positions.Count != 0)
			{
				// With Balance 1000 and position margins 150 and 50, BlockedMargin becomes 200 and
				// BalanceAvailable 800.
				p.BlockedMargin    = positions.Sum(DelegateCache.PositionRiskSelector ?? (DelegateCache.PositionRiskSelector = DelegateCache.Instance.GetRiskMarginValue));
				p.BalanceAvailable = p.Balance - p.BlockedMargin;
				return;
			}

			// With no positions in this portfolio, nothing is blocked and the whole balance is
			// available.
			p.BlockedMargin    = 0m;
			p.BalanceAvailable = p.Balance;
		}

		internal bool MatchesPortfolio(Position p)
		{
			return p.Portfolio.AccountID == PortfolioId;
		}
	}

	private sealed class BalanceContext
	{
		public BalanceInfo BalanceData;

		public string DepoName;

		public WhitebitConnector     Connector;

		internal void ApplyBalance(Portfolio p)
		{
			// With Available "90" and Freeze "10", Balance becomes 100, BalanceAvailable and
			// BalancePower 90, and BlockedMargin 10.
			decimal  available = BalanceData.Available.StrToDecimal();
			decimal frozen = BalanceData.Freeze.StrToDecimal();
			p.Balance          = available + frozen;
			p.BalanceAvailable = available;
			p.BalancePower     = available;
			p.BlockedMargin    = frozen;
			p.DepoName         = DepoName;
			p.Currency         = Connector.ParseCurrency(DepoName);
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private partial struct PlaceOrderStateMachine : IAsyncStateMachine
	{
		public int                   State;

		public AsyncTaskMethodBuilder<PlaceOrderResponse> Builder;

		public RequestBody           Request;

		public WhitebitConnector     Connector;

		private ConfiguredTaskAwaitable<PlaceOrderResponse>.ConfiguredTaskAwaiter configuredAwaiter;

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			Builder.SetStateMachine(stateMachine);
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private struct SecuritySearchStateMachine : IAsyncStateMachine
	{
		public int   State;

		public AsyncTaskMethodBuilder Builder;

		public WhitebitConnector Connector;

		public SecurityFilter Filter;

		private SynchronizationContextQueueAwaiter queueAwaiter;

		void IAsyncStateMachine.MoveNext()
		{
			SynchronizationContextQueueAwaiter awaiter;
			int state              = State;
			WhitebitConnector connector = Connector;
			try
			{
				if (state != 0)
				{
					// The search waits for the connector queue before reading Securities.
					awaiter = connector.WaitConnectorQueueAsync().GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						state          = (State = 0);
						queueAwaiter = awaiter;
						Builder.AwaitOnCompleted(ref awaiter, ref this);
						return;
					}
				}
				else
				{
					awaiter      = queueAwaiter;
					queueAwaiter = default(SynchronizationContextQueueAwaiter);
					state          = (State = -1);
				}

				awaiter.GetResult();
				Security[] securities = connector.Securities.Filter(Filter, true, true, true).CastToArray();
				Exception  error   = null;
				// An empty match is not thrown; it is reported as an error together with the empty
				// array through the same result event.
				if (securities.Length == 0)
				{
					error = new Exception("Inctument " + Filter.Code);
				}

				connector.RaiseSearchSecuritiesResult(Filter, error, securities);
			}
			catch (Exception exception)
			{
				State = -2;
				Builder.SetException(exception);
				return;
			}

			State = -2;
			Builder.SetResult();
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			Builder.SetStateMachine(stateMachine);
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private struct PollingStateMachine : IAsyncStateMachine
	{
		public int       State;

		public AsyncVoidMethodBuilder Builder;

		public WhitebitConnector Connector;

		private TaskAwaiter awaiter;

		void IAsyncStateMachine.MoveNext()
		{
			int        state         = State;
			WhitebitConnector     connector = Connector;
			try
			{
				try
				{
					// A resumed await (state 0 or 1) always finishes its step, while a fresh pass
					// (state -1) stops once cancellation is requested.
					while (state != -1 || !connector.cancellationSource.Token.IsCancellationRequested)
					{
						TaskAwaiter currentAwaiter;
						if (state != 1)
						{
							if (state != 0)
							{
								DateTime now       = DateTime.Now;
								TimeSpan timeOfDay = now.TimeOfDay;
								// At 14:20 TotalHours is about 14.33, its ceiling is 15, and the
								// delay is 40 minutes; at exactly 14:00:00 the ceiling stays 14
								// and the delay is zero.
								TimeSpan  untilNextHour = TimeSpan.FromHours(Math.Ceiling(timeOfDay.TotalHours)) - timeOfDay;
								currentAwaiter = Task.Delay(TimeSpan.FromSeconds(untilNextHour.TotalSeconds), connector.cancellationSource.Token).GetAwaiter();
								if (!currentAwaiter.IsCompleted)
								{
									state     = (State = 0);
									awaiter = currentAwaiter;
									Builder.AwaitUnsafeOnCompleted(ref currentAwaiter, ref this);
									return;
								}
							}
							else
							{
								currentAwaiter = awaiter;
								awaiter  = default(TaskAwaiter);
								state      = (State = -1);
							}

							currentAwaiter.GetResult();
							// After each delay the session is closed and awaited, then the loop
							// waits for the next full hour.
							currentAwaiter = connector.CloseSessionAsync().GetAwaiter();
							if (!currentAwaiter.IsCompleted)
							{
								state     = (State = 1);
								awaiter = currentAwaiter;
								Builder.AwaitUnsafeOnCompleted(ref currentAwaiter, ref this);
								return;
							}
						}
						else
						{
							currentAwaiter = awaiter;
							awaiter  = default(TaskAwaiter);
							state      = (State = -1);
						}

						currentAwaiter.GetResult();
					}
				}
				catch (TaskCanceledException ex)
				{
					connector.LogInfo("Ws balances stream;Error:{0}", ex.Message);
				}
				catch (Exception error)
				{
					// Any other failure is logged and rethrown wrapped in
					// OperationCanceledException, which the outer catch hands to the builder.
					connector.LogError("Ws balances stream;Exception:{0}", error.Message);
					throw new OperationCanceledException(error.Message, error);
				}
			}
			catch (Exception exception)
			{
				State = -2;
				Builder.SetException(exception);
				return;
			}

			State = -2;
			Builder.SetResult();
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			Builder.SetStateMachine(stateMachine);
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private partial struct AccountInfoStateMachine : IAsyncStateMachine
	{
		public int                   State;

		public AsyncTaskMethodBuilder<AccountInfoResponse> Builder;

		public WhitebitConnector     Connector;

		/// <summary>
		/// Holds the account-info awaiter while the machine is suspended.
		/// </summary>
		private ConfiguredTaskAwaitable<AccountInfoResponse>.ConfiguredTaskAwaiter configuredAwaiter;

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			Builder.SetStateMachine(stateMachine);
		}
	}

	private sealed class FundingUpdater
	{
		public FuturesInfo FuturesData;

		internal void ApplyFunding(Security s)
		{
			s.FundingRate     = FuturesData.FundingRate.StrToDecimal();
			// NextFundingRate is read as milliseconds; a value that gives no Int64 becomes 0
			// through GetValueOrDefault before conversion.
			s.NextFundingTime = FuturesData.NextFundingRate.ToInt64().GetValueOrDefault().FromUnixTimestampMs();
		}
	}

	private sealed class BalanceSetter
	{
		public decimal  Balance;

		/// <summary>
		/// Only Balance is changed; available, blocked and power values stay as they were.
		/// </summary>
		internal void SetBalance(Portfolio p)
		{
			p.Balance = Balance;
		}
	}

	private sealed class PortfolioBalanceUpdater
	{
		public decimal  Balance;

		public string DepoName;

		public WhitebitConnector     Connector;

		/// <summary>
		/// Balance and BalanceAvailable get the same value, and BlockedMargin and BalancePower are
		/// left untouched.
		/// </summary>
		internal void ApplyBalanceInfo(Portfolio p)
		{
			p.Balance          = Balance;
			p.BalanceAvailable = Balance;
			p.DepoName         = DepoName;
			p.Currency         = Connector.ParseCurrency(DepoName);
		}
	}

	private sealed partial class OrderContext
	{
		public string Code;

		public string DepoName;

		public WsOrder    Order;

		public Security   Security;

		public WhitebitConnector     Connector;

		public WsOrderState        OrderState;

		/// <summary>
		/// Exact string comparison of the security code, used as a search predicate.
		/// </summary>
		internal bool MatchesSecurityCode(Security s)
		{
			return s.Code == Code;
		}

		/// <summary>
		/// Exact comparison on DepoName, used to find the order's portfolio.
		/// </summary>
		internal bool MatchesPortfolioName(Portfolio p)
		{
			return p.DepoName == DepoName;
		}
	}
}
