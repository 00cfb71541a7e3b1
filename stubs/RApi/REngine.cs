// Stand-in for the R API (com.omnesys.rapi), which wraps a native library: only the members the Rithmic connector calls.
using System;

namespace com.omnesys.rapi;

public class REngineParams
{
	public string AppName;
	public string AppVersion;
	public AdmCallbacks AdmCallbacks;
	public string DmnSrvrAddr;
	public string DomainName;
	public string LicSrvrAddr;
	public string LocBrokAddr;
	public string LoggerAddr;
	public string LogFilePath;
}

public class REngine
{
	public REngine(REngineParams engineParams)
	{
	}

	public void setEnvironmentVariable(string environmentName, string name, string value) { }
	public void login(RCallbacks callbacks, string userName, string password, string productName, string productVersion, string marketDataServer, string orderServer, string pnlServer, string historyServer, string referenceServer, string systemInfo, string appName, string appVersion, string clientType) { }
	public void loginRepository(RCallbacks callbacks, string systemName, string userName, string password, string infraName) { }
	public void logout() { }
	public void logoutRepository() { }
	public void shutdown() { }
	public void sendOrder(LimitOrderParams order) { }
	public void sendOrder(MarketOrderParams order) { }
	public void sendOrder(StopLimitOrderParams order) { }
	public void sendOrder(StopMarketOrderParams order) { }
	public void cancelOrder(AccountInfo account, string symbol, string exchange, string tradeRoute, string sourceName, object userData) { }
	public void exitPosition(AccountInfo account, string symbol, string exchange, string tradeRoute, string sourceName, object userData) { }
	public void getPriceIncrInfo(string symbol, string exchange, object userData) { }
	public void getRefData(string symbol, string exchange, object userData) { }
	public void replayAllOrders(AccountInfo account, int fromIndex, int toIndex, object filter) { }
	public void replayPnl(AccountInfo account, object requestId) { }
	public void replayExecutions(AccountInfo account, int startIndex, int endIndex, object filter) { }
	public void subscribePnl(AccountInfo account) { }
	public void subscribeOrder(AccountInfo account) { }
	public void listTradeRoutes(object referenceData) { }
	public void unsubscribe(string symbol, string exchange) { }
	public void subscribe(string symbol, string exchange, SubscriptionFlags flags, object requestData) { }
	public void rebuildBook(string symbol, string exchange, object userData) { }
}

public class OrderParams
{
	public AccountInfo Account;
	public string BuySellType;
	public string Duration;
	public string EntryType;
	public string Exchange;
	public int Qty;
	public string Symbol;
	public string Tag;
	public string TradeRoute;
	public string UserMsg;
}
public class LimitOrderParams : OrderParams
{
	public double Price;
}
public class MarketOrderParams : OrderParams { }
public class StopLimitOrderParams : OrderParams
{
	public double Price;
	public double TriggerPrice;
}
public class StopMarketOrderParams : OrderParams
{
	public double TriggerPrice;
}

public static class Constants
{
	public const string ORDER_ENTRY_TYPE_MANUAL = "manual";
	public const string ORDER_DURATION_DAY = "day";
	public const string ORDER_DURATION_GTC = "gtc";
	public const string ORDER_TYPE_LIMIT = "limit";
	public const string ORDER_TYPE_MARKET = "market";
	public const string ORDER_TYPE_MKT_IF_TOUCHED = "market if touched";
	public const string ORDER_TYPE_STOP_MARKET = "stop market";
	public const string ORDER_TYPE_STOP_LIMIT = "stop limit";
	public const string LINE_STATUS_OPEN = "open";
	public const string LINE_STATUS_PARTIAL = "partial";
	public const string LINE_STATUS_COMPLETE = "complete";
	public const string LINE_STATUS_TRIGGER_PENDING = "trigger pending";
	public const string LINE_STATUS_CANCELLED = "cancelled";
	public const string TRADE_ROUTE_STATUS_UP = "UP";
}
