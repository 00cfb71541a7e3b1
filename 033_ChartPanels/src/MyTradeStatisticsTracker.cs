/*
 * Listens to the data feed session for the user's own trades and reports each one to the
 * statistics trace. The record combines the trade, its connector settings, its contract and values
 * from the session store. For trades the session can handle, it also builds an executed-order
 * description, and asks the amplitude service to record a first order only when adding that
 * description to the settings' order events succeeds. The subscription is made in the constructor
 * and removed in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVENO.DataFeedsCore;
using OBVENO.DataFeedsCore.Rebate;
using BRARIVIA.Core;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Platform.Settings.Common;
using BRARIVIA.SystemStatistics;
using BRARIVIA.SystemStatistics.Amplitude;
using BRARIVIA.SystemStatistics.Models;
using Utils.Common.Logging;
using Utils.Common.SystemStatistics;

sealed class MyTradeStatisticsTracker : BaseLoggerSource, IDisposable
{
	readonly ISystemStatisticSessionStore _sessionStore;
	readonly ISystemStatisticsTrace _systemStatisticsTrace;
	readonly IDataFeedSession _dataFeedSession;
	readonly IConnectorManager _connectorManager;
	readonly ISecurityProvider _securityProvider;
	readonly PlatformSettings _settings;

	/// <summary>
	/// Every dependency is required. The trade handler is attached only after all fields are set.
	/// </summary>
	public MyTradeStatisticsTracker(ISystemStatisticSessionStore sessionStore, ISystemStatisticsTrace systemStatisticsTrace, IDataFeedSession dataFeedSession, IConnectorManager connectorManager, ISecurityProvider securityProvider, PlatformSettings settings)
	{
		if (sessionStore == null)
			throw new ArgumentNullException(nameof(sessionStore));
		if (systemStatisticsTrace == null)
			throw new ArgumentNullException(nameof(systemStatisticsTrace));
		if (dataFeedSession == null)
			throw new ArgumentNullException(nameof(dataFeedSession));
		if (connectorManager == null)
			throw new ArgumentNullException(nameof(connectorManager));
		if (securityProvider == null)
			throw new ArgumentNullException(nameof(securityProvider));
		if (settings == null)
			throw new ArgumentNullException(nameof(settings));

		_sessionStore = sessionStore;
		_systemStatisticsTrace = systemStatisticsTrace;
		_dataFeedSession = dataFeedSession;
		_connectorManager = connectorManager;
		_securityProvider = securityProvider;
		_settings = settings;

		_dataFeedSession.NewMyTrades += NewMyTrades;
	}

	private void NewMyTrades(IEnumerable<MyTrade> myTrade)
	{
		MyTrade last = default;

		foreach (var trade in myTrade)
		{
			last = trade;
			
			// Each trade gets its own try block, so a failing trade is logged and the rest of the
			// batch still runs.
			try
			{
				MyTradeRecieved(last);
			} 
			catch (Exception ex)
			{
				this.LogError(EmbeddedStringLoader.Lookup(1805385478), ex, true);
			}
		}
	}

	private void MyTradeRecieved(MyTrade trade)
	{
		// A missing connector, or one that is not a rebate provider, gives a null rebate.
		var rebateInfo = _dataFeedSession.GetConnectorForPortfolio(trade.Portfolio) is IRebateProvider rebateProvider ? rebateProvider.GetRebateInfo() : null;
		var connectorSettings = GetConnectorSetting(trade);
		var contract = _securityProvider.TryGetContractBySecurityId(trade.SecurityId);
		var canHandle = _dataFeedSession.CanHandleTrade(trade);

		var data = new MyTradeData
		{
			Price = trade.Price,
			Volume = trade.Volume,
			Commission = trade.Commission,
			CommissionCurrency = trade.CommissionCurrency,
			OpenVolume = trade.OpenVolume,
			Time = trade.Time,
			Contract = trade.Security?.Code,
			Exchange = trade.Security?.Exchange,
			IsPortfolioGroup = trade.Portfolio.Accounts?.Any() == true,
			OrderDirection = trade.OrderDirection.ToString(),
			ConnectorType = connectorSettings?.Type,
			IsDemoConnector = connectorSettings?.IsDemo,
			Instrument = contract?.Instrument?.Code,
			InstrumentGroup = contract?.Instrument?.Group?.Name,
			IsContinuous = contract?.IsContinuos,
			InstanceId = _sessionStore.GetInstanceId(),
			UserToken = _sessionStore.GetUserToken(),
			AccountType = _sessionStore.GetAccountType(),
			IsExpired = _sessionStore.GetAccountIsExpired() ?? default,
			SessionToken = _sessionStore.GetSessionToken(),
			IsObveno = canHandle,
			Rebate = rebateInfo,
			IsMaker = trade.IsMaker,
		};

		// The statistics record is written for every trade, before the handled check below.
		_systemStatisticsTrace.Write(SystemStatisticTypes.MyTrade, data);

		if (!canHandle)
			return;

		var groupMatch = connectorSettings != null && DataFeedConnectorExtensions.IsGroupMatch(connectorSettings);
		var options = new OrderOptions
		{
			Order = OrderActions.Executed,
			TestNet = connectorSettings is { IsDemo: true },
			Instrument = trade.SecurityId
		};

		var token = TraceExtensions.DescribeOrderOptions(options, groupMatch);

		// The group flag and the order options are turned into a token. When adding it to order
		// events fails, as for a token already present, no first-order call is made.
		if (!_settings.OrderEvents.Add(token))
			return;

		this.Resolve<IAmplitudeService>().CreateFirstOrder(groupMatch, options);
	}

	IConnectorSettings? GetConnectorSetting(MyTrade trade)
	{
		var connector = _dataFeedSession.GetConnectorForPortfolio(trade.Portfolio);

		if (connector == null)
		{
			// With no connector, a portfolio without accounts logs a warning and one with accounts
			// only a debug line. Either way, the null result leaves the record's connector type
			// and demo flag null.
			if (trade.Portfolio.Accounts.Count == 0)
				this.LogWarn(EmbeddedStringLoader.Lookup(1805385700), trade.Portfolio);
			else
				this.LogDebug(EmbeddedStringLoader.Lookup(1805385689), trade.Portfolio);

			return null;
		}

		return _connectorManager.GetConnectorSettings(connector);
	}

	/// <summary>
	/// Detaches the handler so the session stops calling this tracker.
	/// </summary>
	public void Dispose()
	{
		_dataFeedSession.NewMyTrades -= NewMyTrades;
	}
}
