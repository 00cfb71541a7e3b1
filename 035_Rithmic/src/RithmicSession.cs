/*
 * Wraps one REngine and funnels every engine operation through a shared queue processor, so work
 * is queued rather than run on the caller's thread. Each public method packages its engine call as
 * a delegate for RunOnEngine, which checks whether an engine exists, runs the delegate, and routes
 * any failure to an optional callback. CreateEngine has to be queued before the other operations;
 * until then, they report a missing-engine exception instead of running. Logout shuts the engine
 * down and clears it, so further work needs CreateEngine again. The engine reference and the
 * repository login flag are state shared by the queued delegates.
 */
using com.omnesys.rapi;
using BRARIVIA.Rithmic;
using System;
using Utils.Common;
using Utils.Common.Logging;

internal sealed class RithmicSession
{
	private readonly ILoggerSource loggerSource;

	/// <summary>
	/// Every read and write of engine and repositoryLoggedIn happens inside delegates handed to
	/// this processor.
	/// </summary>
	private readonly AsyncOneThreadProcessor callbackQueue;

	private readonly REngineParams engineParameters;

	private REngine engine;

	/// <summary>
	/// Set only after loginRepository returns without throwing; cleared only when shutdown succeeds
	/// in Logout.
	/// </summary>
	private bool repositoryLoggedIn;

	public RithmicSession(ILoggerSource logger, AsyncOneThreadProcessor callbackProcessor, REngineParams engineParams)
	{
		if (logger == null)
		{
			throw new ArgumentNullException(StringTable.nl(1408517437));
		}
		if (callbackProcessor == null)
		{
			throw new ArgumentNullException(StringTable.nl(1408517430));
		}
		if (engineParams == null)
		{
			throw new ArgumentNullException(StringTable.nl(1408517387));
		}
		loggerSource = logger;
		callbackQueue = callbackProcessor;
		engineParameters = engineParams;
	}

	/// <summary>
	/// Passes false for throwIfNoEngine so it can run while engine is still null; the delegate
	/// ignores its argument and assigns the field directly.
	/// </summary>
	public void CreateEngine(Action<Exception> callback)
	{
		RunOnEngine(delegate
		{
			LoggerHelper.LogInfo(loggerSource, StringTable.nl(1408517558));
			engine = new REngine(engineParameters);
		}, callback, false);
	}

	public void SetEnvironment(string environmentName, RithmicConnectionParams connectionParams, bool useTestEnvironment, Action<Exception> callback)
	{
		// These argument checks run on the caller's thread before queueing, so null arguments
		// throw to the caller instead of reaching callback.
		if (environmentName == null)
		{
			throw new ArgumentNullException(StringTable.nl(1408517404));
		}
		if (connectionParams == null)
		{
			throw new ArgumentNullException(StringTable.nl(1408517393));
		}
		RunOnEngine(delegate(REngine e)
		{
			LoggerHelper.LogInfo(loggerSource, StringTable.nl(1408517214), environmentName);
			e.setEnvironmentVariable(environmentName, StringTable.nl(1408517182), connectionParams.ConnectionParams.DmnSrvrAddr);
			e.setEnvironmentVariable(environmentName, StringTable.nl(1408517126), connectionParams.ConnectionParams.DomainName);
			e.setEnvironmentVariable(environmentName, StringTable.nl(1408517356), connectionParams.ConnectionParams.LicSrvrAddr);
			e.setEnvironmentVariable(environmentName, StringTable.nl(1408517364), connectionParams.ConnectionParams.LocBrokAddr);
			e.setEnvironmentVariable(environmentName, StringTable.nl(1408517340), connectionParams.ConnectionParams.LoggerAddr);
			// The two test-only variables are set in addition to the five connection values, never
			// instead of them.
			if (useTestEnvironment)
			{
				e.setEnvironmentVariable(environmentName, StringTable.nl(1408517290), StringTable.nl(1408517299));
				e.setEnvironmentVariable(environmentName, StringTable.nl(1408517259), StringTable.nl(1408517299));
			}
		}, callback, true);
	}

	public void Login(RCallbacks callbacks, string userName, string password, string productName, string productVersion, string marketDataServer, string orderServer, string pnlServer, string historyServer, string referenceServer, string systemInfo, string appName, string appVersion, string clientType, Action<Exception> callback)
	{
		RunOnEngine(delegate(REngine e)
		{
			// A prior repository session is ended first; any failure there is only logged and does
			// not stop the login.
			LogoutRepositoryIfNeeded();
			LoggerHelper.LogInfo(loggerSource, StringTable.nl(1408517264));
			e.login(callbacks, userName, password, productName, productVersion, marketDataServer, orderServer, pnlServer, historyServer, referenceServer, systemInfo, appName, appVersion, clientType);
		}, callback, true);
	}

	public void LoginRepository(RCallbacks callbacks, string systemName, string userName, string password, string infraName, Action<Exception> callback)
	{
		RunOnEngine(delegate(REngine e)
		{
			LogoutRepositoryIfNeeded();
			LoggerHelper.LogInfo(loggerSource, StringTable.nl(1408517452) + userName + StringTable.nl(1408517466) + infraName + StringTable.nl(1408517423));
			e.loginRepository(callbacks, systemName, userName, password, infraName);
			// Reached only if loginRepository did not throw, so a failed login leaves the flag
			// unchanged.
			repositoryLoggedIn = true;
		}, callback, true);
	}

	public void Logout(Action onComplete)
	{
		// Uses false for throwIfNoEngine so that onComplete still runs when no engine exists; in
		// that case nothing else happens.
		RunOnEngine(delegate(REngine e)
		{
			if (e != null)
			{
				try
				{
					LoggerHelper.LogInfo(loggerSource, StringTable.nl(1408531289));
					e.logout();
					LoggerHelper.LogInfo(loggerSource, StringTable.nl(1408531260));
				}
				catch (Exception ex)
				{
					LoggerHelper.LogInfo(loggerSource, StringTable.nl(1408531200), ex);
				}
				// Kept in its own try block so a failed logout still lets shutdown be attempted.
				try
				{
					LoggerHelper.LogInfo(loggerSource, StringTable.nl(1408531455));
					e.shutdown();
					// If shutdown throws, these assignments are skipped and engine stays set, so a
					// later Logout tries again.
					repositoryLoggedIn = false;
					engine = null;
					LoggerHelper.LogInfo(loggerSource, StringTable.nl(1408531420));
				}
				catch (Exception ex)
				{
					LoggerHelper.LogInfo(loggerSource, StringTable.nl(1408531381), ex);
				}
			}
			// Runs after both try blocks, whether or not logout or shutdown failed.
			onComplete?.Invoke();
		}, null, false);
	}

	public void SendOrder(LimitOrderParams order, Action<Exception> callback)
	{
		RunOnEngine(delegate(REngine e)
		{
			e.sendOrder(order);
		}, callback, true);
	}

	public void SendOrder(MarketOrderParams order, Action<Exception> callback)
	{
		RunOnEngine(delegate(REngine e)
		{
			e.sendOrder(order);
		}, callback, true);
	}

	public void SendOrder(StopLimitOrderParams order, Action<Exception> callback)
	{
		RunOnEngine(delegate(REngine e)
		{
			e.sendOrder(order);
		}, callback, true);
	}

	public void SendOrder(StopMarketOrderParams order, Action<Exception> callback)
	{
		RunOnEngine(delegate(REngine e)
		{
			e.sendOrder(order);
		}, callback, true);
	}

	public void CancelOrder(AccountInfo account, string symbol, string exchange, string tradeRoute, string sourceName, object userData, Action<Exception> callback)
	{
		RunOnEngine(delegate(REngine e)
		{
			e.cancelOrder(account, symbol, exchange, tradeRoute, sourceName, userData);
		}, callback, true);
	}

	public void ExitPosition(AccountInfo account, string symbol, string exchange, string tradeRoute, string sourceName, object userData)
	{
		// With no failure callback, a missing engine or a thrown exception here is only logged;
		// the same holds for every operation below that passes null.
		RunOnEngine(delegate(REngine e)
		{
			e.exitPosition(account, symbol, exchange, tradeRoute, sourceName, userData);
		}, null, true);
	}

	public void GetPriceIncrInfo(string symbol, string exchange, object userData)
	{
		RunOnEngine(delegate(REngine e)
		{
			e.getPriceIncrInfo(symbol, exchange, userData);
		}, null, true);
	}

	public void GetRefData(string symbol, string exchange, object userData)
	{
		RunOnEngine(delegate(REngine e)
		{
			e.getRefData(symbol, exchange, userData);
		}, null, true);
	}

	public void ReplayAllOrders(AccountInfo account, int fromIndex, int toIndex, object filter)
	{
		RunOnEngine(delegate(REngine e)
		{
			e.replayAllOrders(account, fromIndex, toIndex, filter);
		}, null, true);
	}

	public void ReplayPnl(AccountInfo account, object requestId)
	{
		RunOnEngine(delegate(REngine e)
		{
			e.replayPnl(account, requestId);
		}, null, true);
	}

	public void ReplayExecutions(AccountInfo account, int startIndex, int endIndex, object filter)
	{
		RunOnEngine(delegate(REngine e)
		{
			e.replayExecutions(account, startIndex, endIndex, filter);
		}, null, true);
	}

	public void SubscribePnl(AccountInfo account)
	{
		RunOnEngine(delegate(REngine e)
		{
			e.subscribePnl(account);
		}, null, true);
	}

	public void SubscribeOrder(AccountInfo account)
	{
		RunOnEngine(delegate(REngine e)
		{
			e.subscribeOrder(account);
		}, null, true);
	}

	public void ListTradeRoutes(object referenceData)
	{
		RunOnEngine(delegate(REngine e)
		{
			e.listTradeRoutes(null);
		}, null, true);
	}

	public void Unsubscribe(string symbol, string exchange)
	{
		RunOnEngine(delegate(REngine e)
		{
			e.unsubscribe(symbol, exchange);
		}, null, true);
	}

	public void Subscribe(string symbol, string exchange, SubscriptionFlags flags, object requestData, Action<Exception> callback)
	{
		RunOnEngine(delegate(REngine e)
		{
			e.subscribe(symbol, exchange, flags, requestData);
		}, callback, true);
	}

	public void RebuildBook(string symbol, string exchange, object userData, Action<Exception> callback)
	{
		RunOnEngine(delegate(REngine e)
		{
			e.rebuildBook(symbol, exchange, userData);
		}, callback, true);
	}

	/// <summary>
	/// Reads the engine field rather than taking a parameter, so it has to be called from inside a
	/// queued delegate.
	/// </summary>
	private void LogoutRepositoryIfNeeded()
	{
		try
		{
			if (engine != null && repositoryLoggedIn)
			{
				LoggerHelper.LogInfo(loggerSource, StringTable.nl(1408517610));
				engine.logoutRepository();
			}
		}
		catch (Exception ex)
		{
			LoggerHelper.LogWarn(loggerSource, StringTable.nl(1408517599), ex);
		}
	}

	/// <summary>
	/// Queues the work and returns at once; both onEngine and onFailure run later on the processor.
	/// </summary>
	private void RunOnEngine(Action<REngine> onEngine, Action<Exception> onFailure, bool throwIfNoEngine)
	{
		callbackQueue.Run(delegate
		{
			try
			{
				// With throwIfNoEngine false, onEngine runs even when engine is null and receives
				// null, which CreateEngine and Logout rely on.
				if (engine != null || !throwIfNoEngine)
				{
					onEngine(engine);
				}
				else
				{
					// Reports the missing engine through onFailure without logging it, unlike the
					// exception path below.
					onFailure?.Invoke(new Exception(StringTable.nl(1408531351)));
				}
			}
			catch (Exception ex)
			{
				// Exceptions thrown by onEngine, including any from an onComplete invoked inside
				// it, are logged with their message and then passed to onFailure if one was given.
				LoggerHelper.LogWarn(loggerSource, StringTable.nl(1408517244), ex.Message);
				onFailure?.Invoke(ex);
			}
		});
	}
}
