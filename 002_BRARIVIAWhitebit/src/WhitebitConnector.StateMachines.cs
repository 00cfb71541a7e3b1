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
			int num     = State;
			WhitebitConnector emptyConnector = Connector;
			try
			{
				SynchronizationContextAwaiter awaiter2;
				if (num != 1)
				{
					TaskAwaiter<AccountInfoResponse> awaiter;
					if (num != 0)
					{
						awaiter = emptyConnector.GetAccountInfoAsync().GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							num            = (State = 0);
							accountAwaiter = awaiter;
							// The state is saved as 0 before suspending, so resumption continues
							// at the else branch with the stored awaiter.
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					}
					else
					{
						awaiter        = accountAwaiter;
						accountAwaiter = default(TaskAwaiter<AccountInfoResponse>);
						num            = (State = -1);
					}

					AccountInfoResponse result = awaiter.GetResult();
					// A non-null Code in the response marks an error. In that case nothing,
					// including leverage, is updated.
					if (result.Code != null)
					{
						string errorString = WhitebitExtensions.GetErrorString(result);
						throw new HttpRequestException($"AccountInfo error: {errorString}");
					}

					// Leverage is stored before switching threads. Risk updates in PositionContext
					// read it later, so it must be set before positions are refreshed.
					emptyConnector.leverage = result.Leverage;
					// Portfolios and positions below are touched only after moving onto the
					// connector thread.
					awaiter2 = emptyConnector.SwitchToConnectorThreadAsync().GetAwaiter();
					if (!awaiter2.IsCompleted)
					{
						num            = (State = 1);
						contextAwaiter = awaiter2;
						Builder.AwaitOnCompleted(ref awaiter2, ref this);
						return;
					}
				}
				else
				{
					awaiter2       = contextAwaiter;
					contextAwaiter = default(SynchronizationContextAwaiter);
					num            = (State = -1);
				}

				awaiter2.GetResult();
				foreach (Portfolio portfolio in emptyConnector.Portfolios.Where(DelegateCache.PortfolioFilter ?? (DelegateCache.PortfolioFilter = DelegateCache.Instance.ContainsAccountMarker)))
				{
					emptyConnector.ProcessPortfolio(portfolio.AccountID, portfolio.AccountID, emptyConnector.UpdateBalancePower);
				}

				foreach (Security security in emptyConnector.Securities)
				{
					foreach (Portfolio item in emptyConnector.OnGetPortfolios(security))
					{
						// Every position of every loaded security is reset to zero volume here,
						// for each portfolio returned for that security.
						emptyConnector.ProcessPosition(item.AccountID, security.Code, (bool isNew, ISecurityPositionManager manager) => manager.Update(0m, null, null, null, null, null, null));
					}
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
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine P_0)
		{
			Builder.SetStateMachine(P_0);
		}
	}

	private sealed class PositionFilter
	{
		public List<string>                  ExcludedCodes;

		public AwaitingPositions             Context;

		public Func<Position, bool>          CachedFilter;

		internal bool IsNotExcluded(Position p)
		{
			// Flat positions, those with zero volume, are never kept. The same applies to
			// positions whose security code is in ExcludedCodes.
			return p.Volume != 0m && !ExcludedCodes.Contains(p.Security.Code);
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private partial struct FuturesStateMachine : IAsyncStateMachine
	{
		public int   State;

		public AsyncTaskMethodBuilder Builder;

		public WhitebitConnector Connector;

		private FuturesResponse futuresResponse;

		private TaskAwaiter<FuturesResponse> futuresAwaiter;

		private SynchronizationContextAwaiter contextAwaiter;

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine P_0)
		{
			Builder.SetStateMachine(P_0);
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private partial struct BalancesStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder<Dictionary<string, decimal>> Builder;

		public WhitebitConnector Connector;

		private ConfiguredTaskAwaitable<Dictionary<string, decimal>>.ConfiguredTaskAwaiter configuredAwaiter;

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine P_0)
		{
			Builder.SetStateMachine(P_0);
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
			// If the position has no risk yet, fresh margin settings are used. Either way a clone
			// is changed and passed to Update, so the existing risk object is not mutated in
			// place.
			PositionRisk risk = (PositionRisk)manager.Position.Risk ?? Connector.CreateMarginSettings();
			PositionRisk updatedRisk = risk.Clone();
			updatedRisk.LiquidationPrice = LiquidationPrice;
			updatedRisk.Margin           = PositionData.Margin.StrToDecimal();
			updatedRisk.Leverage         = Connector.leverage;
			// The raw exchange position info is kept as Parent.
			manager.Position.Parent        = PositionData;
			manager.Position.UnrealizedPnL = UnrealizedPnl;
			return manager.Update(Equity, Available, UnrealizedPnl, null, null, Equity, updatedRisk);
		}

		internal void RecalculateAvailableBalance(Portfolio p)
		{
			// The predicate is created once per context and then reused for later calls.
			List<Position> positions = Connector.Positions.Where(PositionPredicate ?? (PositionPredicate = MatchesPortfolio)).ToList();
			// With no positions for this portfolio, no margin is blocked and the whole balance is
			// available.
			if (positions.Count != 0)
			{
				p.BlockedMargin    = positions.Sum(DelegateCache.PositionRiskSelector ?? (DelegateCache.PositionRiskSelector = DelegateCache.Instance.GetRiskMarginValue));
				// Available balance is balance minus the summed risk margin of the portfolio's
				// positions. For example, 1000 - (120 + 80) = 800. It can go negative if the
				// margin exceeds the balance.
				p.BalanceAvailable = p.Balance - p.BlockedMargin;
				return;
			}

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
			// Available and Freeze are parsed from strings. Total balance is their sum, for
			// example 900 + 100 = 1000. Buying power equals the available amount only, and the
			// frozen part becomes blocked margin.
			decimal  d = BalanceData.Available.StrToDecimal();
			decimal d2 = BalanceData.Freeze.StrToDecimal();
			p.Balance          = d + d2;
			p.BalanceAvailable = d;
			p.BalancePower     = d;
			p.BlockedMargin    = d2;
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
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine P_0)
		{
			Builder.SetStateMachine(P_0);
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
			int num              = State;
			WhitebitConnector emptyConnector = Connector;
			try
			{
				if (num != 0)
				{
					// The search runs only after the connector queue has been reached, so
					// Securities is read on that context.
					awaiter = emptyConnector.WaitConnectorQueueAsync().GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						num          = (State = 0);
						queueAwaiter = awaiter;
						Builder.AwaitOnCompleted(ref awaiter, ref this);
						return;
					}
				}
				else
				{
					awaiter      = queueAwaiter;
					queueAwaiter = default(SynchronizationContextQueueAwaiter);
					num          = (State = -1);
				}

				awaiter.GetResult();
				// An empty match is still reported to the caller, along with an exception that
				// names the requested code. The caller gets a result with an error rather than a
				// failed task.
				Security[] array = emptyConnector.Securities.Filter(Filter, true, true, true).CastToArray();
				Exception  ex   = null;
				if (array.Length == 0)
				{
					ex = new Exception("Inctument " + Filter.Code);
				}

				emptyConnector.RaiseSearchSecuritiesResult(Filter, ex, array);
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
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine P_0)
		{
			Builder.SetStateMachine(P_0);
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private struct PollingStateMachine : IAsyncStateMachine
	{
		public int       State;

		/// <summary>
		/// This is an async void builder, so an exception set here is not observed through a task
		/// by any caller.
		/// </summary>
		public AsyncVoidMethodBuilder Builder;

		public WhitebitConnector Connector;

		private TaskAwaiter awaiter;

		void IAsyncStateMachine.MoveNext()
		{
			int        num         = State;
			WhitebitConnector     emptyConnector = Connector;
			try
			{
				try
				{
					// The loop stops only once cancellation is seen at the top of an iteration. A
					// cancel that lands inside the delay instead ends it with
					// TaskCanceledException, which is caught below.
					while (num != -1 || !emptyConnector.cancellationSource.Token.IsCancellationRequested)
					{
						TaskAwaiter awaiter2;
						if (num != 1)
						{
							if (num != 0)
							{
								DateTime now       = DateTime.Now;
								TimeSpan timeOfDay = now.TimeOfDay;
								// Wait until the next whole hour of local time. At 13:20 this is
								// ceil(13.33) = 14 hours minus 13:20, so 40 minutes. Exactly on
								// the hour, Math.Ceiling leaves the hour unchanged and the delay
								// is zero, so the session is closed straight away.
								TimeSpan  timeSpan = TimeSpan.FromHours(Math.Ceiling(timeOfDay.TotalHours)) - timeOfDay;
								awaiter2 = Task.Delay(TimeSpan.FromSeconds(timeSpan.TotalSeconds), emptyConnector.cancellationSource.Token).GetAwaiter();
								if (!awaiter2.IsCompleted)
								{
									num     = (State = 0);
									awaiter = awaiter2;
									Builder.AwaitUnsafeOnCompleted(ref awaiter2, ref this);
									return;
								}
							}
							else
							{
								awaiter2 = awaiter;
								awaiter  = default(TaskAwaiter);
								num      = (State = -1);
							}

							awaiter2.GetResult();
							awaiter2 = emptyConnector.CloseSessionAsync().GetAwaiter();
							if (!awaiter2.IsCompleted)
							{
								num     = (State = 1);
								awaiter = awaiter2;
								Builder.AwaitUnsafeOnCompleted(ref awaiter2, ref this);
								return;
							}
						}
						else
						{
							awaiter2 = awaiter;
							awaiter  = default(TaskAwaiter);
							num      = (State = -1);
						}

						awaiter2.GetResult();
					}
				}
				catch (TaskCanceledException ex)
				{
					emptyConnector.LogInfo("Ws balances stream;Error:{0}", ex.Message);
				}
				catch (Exception ex2)
				{
					// Any other failure, including one from CloseSessionAsync, ends the hourly
					// loop. It is rethrown as OperationCanceledException wrapping the original
					// exception.
					emptyConnector.LogError("Ws balances stream;Exception:{0}", ex2.Message);
					throw new OperationCanceledException(ex2.Message, ex2);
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
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine P_0)
		{
			Builder.SetStateMachine(P_0);
		}
	}

	[StructLayout(LayoutKind.Auto)]
	private partial struct AccountInfoStateMachine : IAsyncStateMachine
	{
		public int                   State;

		public AsyncTaskMethodBuilder<AccountInfoResponse> Builder;

		public WhitebitConnector     Connector;

		private ConfiguredTaskAwaitable<AccountInfoResponse>.ConfiguredTaskAwaiter configuredAwaiter;

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine P_0)
		{
			Builder.SetStateMachine(P_0);
		}
	}

	private sealed class FundingUpdater
	{
		public FuturesInfo FuturesData;

		internal void ApplyFunding(Security s)
		{
			s.FundingRate     = FuturesData.FundingRate.StrToDecimal();
			// A missing or unparsable next funding time falls back to 0 ms, which is the Unix
			// epoch.
			s.NextFundingTime = FuturesData.NextFundingRate.ToInt64().GetValueOrDefault().FromUnixTimestampMs();
		}
	}

	private sealed class BalanceSetter
	{
		public decimal  Balance;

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

		internal void ApplyBalanceInfo(Portfolio p)
		{
			// The spot balance is treated as fully available, and blocked margin is left
			// unchanged.
			decimal  d = Balance;
			p.Balance          = d;
			p.BalanceAvailable = d;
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

		internal bool MatchesSecurityCode(Security s)
		{
			return s.Code == Code;
		}

		internal bool MatchesPortfolioName(Portfolio p)
		{
			return p.DepoName == DepoName;
		}
	}
}
