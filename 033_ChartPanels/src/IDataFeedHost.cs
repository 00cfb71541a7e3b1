using System;
using OBVENO.DataFeedsCore;
using BRARIVIA.Platform.Providers;
using Utils.Common.Collections.Synchronized;

/// <summary>
/// The platform's side of the broker connections: the connector that joins them, its connection
/// state and the instrument feeds bound to each security.
/// </summary>
public interface IDataFeedHost : IDataFeedConnector, IFeedResolver
{
	void AddConnectionStateListener(Action<TradingCoreConnectionState, string> value);

	void RemoveConnectionStateListener(Action<TradingCoreConnectionState, string> value);

	void SetAutoReconnect(bool value);

	void Disconnect2();

	string GetPortfolioAccount(Portfolio portfolio);

	IDataFeedConnector GetConnectorForPortfolio(Portfolio portfolio);

	void BindSecurity(InstrumentFeed feed, Security security);

	SyncDictionary<Security, SyncList<InstrumentFeed>> GetSubscribersBySecurity();
}
