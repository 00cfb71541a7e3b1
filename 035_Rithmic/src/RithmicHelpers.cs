/*
 * Converts between the platform's order, security and market-data types and the Rithmic API types,
 * and builds the settings the Rithmic engine connects with. The four order builders turn an Order
 * into a parameter object, sharing direction, duration and tag conversions whose inverses decode
 * lines and reports back. Symbol helpers rewrite contract codes between a letter-month form and
 * exchange-specific forms through the shared MonthCodes table. Connection setup runs GetMapName,
 * then ReadConnectionMap with its one-day file cache and download path, then ParseConnectionMap,
 * and finally copies the result into fresh parameters, optionally pointing some endpoints at a
 * local plug-in.
 */
using OBVENO.DataFeedsCore;
using BRARIVIA.Rithmic;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Utils.Common;
using Utils.Common.Logging;
using com.omnesys.rapi;

internal static partial class RithmicHelpers
{
	/// <summary>
	/// Recovers the numeric order id from a line. The tag written by the order builders from
	/// Order.ExtId is tried first with invariant culture, so ids placed by this code round-trip. If
	/// the tag is blank or not an integer, the exchange order number is used instead.
	/// </summary>
	public static long GetOrderId(this LineInfo line)
	{
		long result;
		if (!line.Tag.IsNullOrWhiteSpace())
		{
			if (Int64.TryParse(line.Tag, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
			{
				return result;
			}
		}
		// TryParse leaves result at 0 when OrderNum cannot be parsed, so a line with neither a
		// numeric tag nor a numeric order number yields 0 rather than throwing.
		Int64.TryParse(line.OrderNum, out result);
		return result;
	}

	/// <summary>
	/// Same lookup as the LineInfo overload, for order reports: a numeric tag wins, then OrderNum,
	/// then 0 when neither parses.
	/// </summary>
	public static long GetOrderId(this OrderReport report)
	{
		long result;
		if (!report.Tag.IsNullOrWhiteSpace())
		{
			if (Int64.TryParse(report.Tag, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
			{
				return result;
			}
		}
		Int64.TryParse(report.OrderNum, out result);
		return result;
	}

	/// <summary>
	/// Joins code and exchange with an at sign, so "ES" and "CME" give "ES@CME".
	/// </summary>
	public static string ToSecurityCode(this string code, string exchange)
	{
		return string.Concat(new string[]
		{
			code,
			"@",
			exchange
		});
	}

	/// <summary>
	/// Turns a Rithmic contract symbol into the letter-month local form, choosing the layout by
	/// exchange. Plain-symbol exchanges already use that form and pass through unchanged. The other
	/// two layouts are the reverse of the matching branches in ToRithmicSymbol.
	/// </summary>
	public static string ToLocalSymbol(this string symbol, string rithmicExchange)
	{
		if (IsPlainSymbolExchange(rithmicExchange))
		{
			return symbol;
		}
		if (IsNumericMonthExchange(rithmicExchange))
		{
			// Numeric-month layout: the two characters four from the end are the month number and
			// the last character is the year digit. For "ABC0324", month "03" maps to "H", root is
			// "ABC" and the year is '4', giving "ABCH4". A month outside 1 to 12 throws
			// KeyNotFoundException from MonthCodes.
			int month = Convert.ToInt32(symbol.Substring(symbol.Length - 4, 2));
			string root = symbol.Substring(0, symbol.Length - 4);
			string monthCode = MonthCodes[month];
			char year = symbol[symbol.Length - 1];
			return string.Concat(root, monthCode, year.ToString());
		}
		// Remaining exchanges: the root runs up to the first separator string, the month letter
		// sits six characters from the end and the year digit two from the end. IndexOf returns -1
		// if the separator is missing, and Substring then throws.
		string prefix = symbol.Substring(0, symbol.IndexOf(StringTable.nl(1408525567), StringComparison.Ordinal));
		char monthChar = symbol[symbol.Length - 6];
		char yearChar = symbol[symbol.Length - 2];
		return string.Concat(prefix, monthChar.ToString(), yearChar.ToString());
	}

	/// <summary>
	/// Looks up the futures month letter, so 3 gives "H" and 12 gives "Z". Any other number throws
	/// KeyNotFoundException.
	/// </summary>
	public static string GetMonthCode(this int month)
	{
		return MonthCodes[month];
	}

	/// <summary>
	/// Maps four exchange names to their local codes and passes any other name through unchanged.
	/// FromExchangeCode is its exact inverse over the same four pairs. All eight names, before and
	/// after conversion, are in IsPlainSymbolExchange, so the symbol layout chosen does not depend
	/// on which side of the conversion a name is on.
	/// </summary>
	public static string ToExchangeCode(this string exchange)
	{
		if (exchange == StringTable.nl(1408525951))
		{
			return StringTable.nl(1408525749);
		}
		if (exchange == StringTable.nl(1408525725))
		{
			return "CME";
		}
		if (exchange == StringTable.nl(1408525912))
		{
			return StringTable.nl(1408525705);
		}
		if (exchange == StringTable.nl(1408525859))
		{
			return StringTable.nl(1408525742);
		}
		return exchange;
	}

	/// <summary>
	/// Inverse of ToExchangeCode: each of the four local codes goes back to its exchange name, and
	/// any other value is returned as given.
	/// </summary>
	public static string FromExchangeCode(this string exchange)
	{
		if (exchange == StringTable.nl(1408525749))
		{
			return StringTable.nl(1408525951);
		}
		if (exchange == "CME")
		{
			return StringTable.nl(1408525725);
		}
		if (exchange == StringTable.nl(1408525705))
		{
			return StringTable.nl(1408525912);
		}
		if (exchange == StringTable.nl(1408525742))
		{
			return StringTable.nl(1408525859);
		}
		return exchange;
	}

	/// <summary>
	/// Builds the Rithmic symbol from a letter-month local code whose last two characters are the
	/// month letter and a single year digit. For "ESZ4" the root is "ES", the month is 12 and the
	/// digit is 4. The full year starts at 2010 plus the digit and steps by ten while it is before
	/// the current year, so the result is the first year ending in that digit that is not in the
	/// past.
	/// </summary>
	public static string ToRithmicSymbol(this SecurityFilter filter)
	{
		string code = filter.Code;
		string root = code.Substring(0, code.Length - 2);
		// Convert.ToInt32 throws FormatException if the last character is not a digit, and
		// Substring throws for codes shorter than two characters.
		int yearDigit = Convert.ToInt32(code[code.Length - 1].ToString());
		int year = 2010 + yearDigit;
		while (year < DateTime.Now.Year)
		{
			year += 10;
		}
		string monthLetter = code[code.Length - 2].ToString();
		// Reverse lookup in MonthCodes. First throws InvalidOperationException when the letter is
		// not one of the twelve month letters.
		int month = MonthCodes.First((KeyValuePair<int, string> kvp) => kvp.Value == monthLetter).Key;
		string exchange = filter.Exchange;
		if (IsPlainSymbolExchange(exchange))
		{
			// Plain-symbol exchanges keep the local form: root, month letter and single year
			// digit, so "ESZ4" comes back unchanged.
			return root + month.GetMonthCode() + yearDigit.ToString();
		}
		if (IsNumericMonthExchange(exchange))
		{
			// Numeric-month exchanges get the month number in a table-defined format followed by
			// year minus 2000, the layout ToLocalSymbol reads back from the end of the string.
			return root + month.ToString(StringTable.nl(1408526068)) + (year - 2000).ToString();
		}
		string prefix = root;
		// A two-character root is padded with the same separator that ToLocalSymbol searches for
		// when it cuts the root back out.
		if (prefix.Length == 2)
		{
			prefix += StringTable.nl(1408525567);
		}
		return string.Concat(new string[]
		{
			prefix,
			StringTable.nl(1408526031),
			month.GetMonthCode(),
			StringTable.nl(1408526068),
			(year - 2000).ToString(),
			StringTable.nl(1408526017)
		});
	}

	/// <summary>
	/// True for the eight exchange names, on both sides of the ToExchangeCode mapping, whose
	/// symbols use the plain letter-month form.
	/// </summary>
	private static bool IsPlainSymbolExchange(string exchange)
	{
		return exchange == StringTable.nl(1408525742)
			|| exchange == "CME"
			|| exchange == StringTable.nl(1408525749)
			|| exchange == StringTable.nl(1408525705)
			|| exchange == StringTable.nl(1408525725)
			|| exchange == StringTable.nl(1408525951)
			|| exchange == StringTable.nl(1408525912)
			|| exchange == StringTable.nl(1408525859);
	}

	/// <summary>
	/// True for the four exchanges whose symbols carry a numeric month; any name in neither list
	/// takes the third layout in ToLocalSymbol and ToRithmicSymbol.
	/// </summary>
	private static bool IsNumericMonthExchange(string exchange)
	{
		return exchange == StringTable.nl(1408525830)
			|| exchange == StringTable.nl(1408525850)
			|| exchange == StringTable.nl(1408526062)
			|| exchange == StringTable.nl(1408526050);
	}

	/// <summary>
	/// Wraps the security id; the order builders below read the symbol and exchange back out of
	/// this spec.
	/// </summary>
	public static SymbolSpec ToSymbolSpec(this Security security)
	{
		return new SymbolSpec(security.SecurityId);
	}

	/// <summary>
	/// Complete lines map to Done; partial, open and trigger-pending lines map to Active; every
	/// other status, including null, stays None.
	/// </summary>
	public static OrderStates ToOrderState(this string status)
	{
		OrderStates state = OrderStates.None;
		if (status == Constants.LINE_STATUS_COMPLETE)
		{
			state = OrderStates.Done;
		}
		else if (status == Constants.LINE_STATUS_PARTIAL || status == Constants.LINE_STATUS_OPEN || status == Constants.LINE_STATUS_TRIGGER_PENDING)
		{
			state = OrderStates.Active;
		}
		return state;
	}

	/// <summary>
	/// Defaults to Limit and overrides on each recognised type. The checks are separate ifs, so a
	/// later match replaces an earlier one; market and market-if-touched both become Market.
	/// </summary>
	public static OrderTypes ToOrderType(this string orderType)
	{
		OrderTypes type = OrderTypes.Limit;
		if (orderType == Constants.ORDER_TYPE_MARKET || orderType == Constants.ORDER_TYPE_MKT_IF_TOUCHED)
		{
			type = OrderTypes.Market;
		}
		if (orderType == Constants.ORDER_TYPE_STOP_MARKET)
		{
			type = OrderTypes.Stop;
		}
		if (orderType == Constants.ORDER_TYPE_STOP_LIMIT)
		{
			type = OrderTypes.StopLimit;
		}
		return type;
	}

	/// <summary>
	/// Only the one duration string yields an expiry, set to today's local date; every other value,
	/// including null, means no expiry.
	/// </summary>
	public static DateTime? ToExpiryDate(this string duration)
	{
		DateTime? expiry;
		if (duration == StringTable.nl(1408526041))
		{
			expiry = new DateTime?(DateTime.Today);
		}
		else
		{
			expiry = null;
		}
		return expiry;
	}

	/// <summary>
	/// Anything other than Buy is sent as the sell string. ToOrderDirection checks that same
	/// string, so both directions round-trip.
	/// </summary>
	public static string ToBuySellType(this OrderDirections direction)
	{
		string buySellType;
		if (direction != OrderDirections.Buy)
		{
			buySellType = StringTable.nl(1408526035);
		}
		else
		{
			buySellType = StringTable.nl(1408525995);
		}
		return buySellType;
	}

	/// <summary>
	/// Only the sell string maps to Sell; any other value, including null or an unknown string, is
	/// treated as Buy.
	/// </summary>
	public static OrderDirections ToOrderDirection(this string buySellType)
	{
		OrderDirections direction;
		if (buySellType == StringTable.nl(1408526035))
		{
			direction = OrderDirections.Sell;
		}
		else
		{
			direction = OrderDirections.Buy;
		}
		return direction;
	}

	/// <summary>
	/// Any expiry date, whatever its value, becomes a day order, and no expiry becomes
	/// good-till-cancelled; the date itself is not sent.
	/// </summary>
	public static string ToDuration(this DateTime? expiryDate)
	{
		string duration;
		if (expiryDate != null)
		{
			duration = Constants.ORDER_DURATION_DAY;
		}
		else
		{
			duration = Constants.ORDER_DURATION_GTC;
		}
		return duration;
	}

	/// <summary>
	/// Builds limit order parameters. Quantity is cast to int, which drops any fraction, and the
	/// tag carries ExtId so GetOrderId can match later reports to this order. The cast of
	/// Portfolio.Data throws InvalidCastException if the portfolio does not hold an AccountInfo.
	/// </summary>
	public static LimitOrderParams ToLimitOrderParams(this Order order, string tradeRoute)
	{
		SymbolSpec security = order.Security.ToSymbolSpec();
		return new LimitOrderParams
		{
			Symbol = security.GetSymbol(),
			Exchange = security.GetExchange(),
			Qty = (int)order.QuantityToFill,
			EntryType = Constants.ORDER_ENTRY_TYPE_MANUAL,
			Price = (double)order.Price,
			Tag = order.ExtId.ToInvariantString(),
			UserMsg = order.Comment,
			BuySellType = order.Direction.ToBuySellType(),
			Duration = order.ExpiryDate.ToDuration(),
			Account = (AccountInfo)order.Portfolio.Data,
			TradeRoute = tradeRoute
		};
	}

	/// <summary>
	/// Same mapping as the limit builder, but it sends TriggerPrice and no limit price.
	/// </summary>
	public static StopMarketOrderParams ToStopMarketOrderParams(this Order order, string tradeRoute)
	{
		SymbolSpec security = order.Security.ToSymbolSpec();
		return new StopMarketOrderParams
		{
			Symbol = security.GetSymbol(),
			Exchange = security.GetExchange(),
			Qty = (int)order.QuantityToFill,
			EntryType = Constants.ORDER_ENTRY_TYPE_MANUAL,
			Tag = order.ExtId.ToInvariantString(),
			UserMsg = order.Comment,
			BuySellType = order.Direction.ToBuySellType(),
			Duration = order.ExpiryDate.ToDuration(),
			Account = (AccountInfo)order.Portfolio.Data,
			TriggerPrice = (double)order.TriggerPrice,
			TradeRoute = tradeRoute
		};
	}

	/// <summary>
	/// Same mapping again, sending both the trigger price and the limit price.
	/// </summary>
	public static StopLimitOrderParams ToStopLimitOrderParams(this Order order, string tradeRoute)
	{
		SymbolSpec security = order.Security.ToSymbolSpec();
		return new StopLimitOrderParams
		{
			Symbol = security.GetSymbol(),
			Exchange = security.GetExchange(),
			Qty = (int)order.QuantityToFill,
			EntryType = Constants.ORDER_ENTRY_TYPE_MANUAL,
			Tag = order.ExtId.ToInvariantString(),
			UserMsg = order.Comment,
			BuySellType = order.Direction.ToBuySellType(),
			Duration = order.ExpiryDate.ToDuration(),
			Account = (AccountInfo)order.Portfolio.Data,
			TriggerPrice = (double)order.TriggerPrice,
			Price = (double)order.Price,
			TradeRoute = tradeRoute
		};
	}

	/// <summary>
	/// Same mapping with no price fields at all.
	/// </summary>
	public static MarketOrderParams ToMarketOrderParams(this Order order, string tradeRoute)
	{
		SymbolSpec security = order.Security.ToSymbolSpec();
		return new MarketOrderParams
		{
			Symbol = security.GetSymbol(),
			Exchange = security.GetExchange(),
			Qty = (int)order.QuantityToFill,
			EntryType = Constants.ORDER_ENTRY_TYPE_MANUAL,
			Tag = order.ExtId.ToInvariantString(),
			UserMsg = order.Comment,
			BuySellType = order.Direction.ToBuySellType(),
			Duration = order.ExpiryDate.ToDuration(),
			Account = (AccountInfo)order.Portfolio.Data,
			TradeRoute = tradeRoute
		};
	}

	/// <summary>
	/// Returns false for exactly the twelve values listed below. Any value not listed, including
	/// Rithmic01Mumbai, Rithmic01Seoul and Rithmic01Colo75, returns true.
	/// </summary>
	public static bool IsNotRithmic01(this RithmicServerType value)
	{
		switch (value)
		{
		case RithmicServerType.Rithmic01:
		case RithmicServerType.Rithmic01AuroraArea:
		case RithmicServerType.Rithmic01Europe:
		case RithmicServerType.Rithmic01Frankfurt:
		case RithmicServerType.Rithmic01HongKong:
		case RithmicServerType.Rithmic01Sydney:
		case RithmicServerType.Rithmic01Singapore:
		case RithmicServerType.Rithmic01Tokyo:
		case RithmicServerType.Rithmic01SaoPaolo:
		case RithmicServerType.Rithmic01USEast:
		case RithmicServerType.Rithmic01USWest:
		case RithmicServerType.Rithmic01MDP3:
			return false;
		default:
			return true;
		}
	}

	/// <summary>
	/// Produces engine connection settings for a server. The connector serves as both the logger
	/// and the source of its data folder. The map is read or downloaded, then parsed, and the
	/// application fields are stamped on. Everything is then copied into a new parameter object
	/// with its own callback stub, so nothing built during parsing is handed out.
	/// </summary>
	public static RithmicConnectionParams CreateConnectionParams(this RithmicConnector connector, RithmicServerType server, string logFolderPath, bool forceNewMap)
	{
		RithmicConnectionParams connConfig = ParseConnectionMap(connector.ReadConnectionMap(server, connector.DataPath, forceNewMap));
		connConfig.ConnectionParams.AppName = "OBVENO";
		connConfig.ConnectionParams.AppVersion = "3.3.2.15";
		connConfig.ConnectionParams.AdmCallbacks = new AdmCallbackStub();
		connConfig.ConnectionParams.LogFilePath = logFolderPath;
		RithmicConnectionParams returnParams = new RithmicConnectionParams
		{
			ConnectionParams = new REngineParams()
			{
				DmnSrvrAddr = connConfig.ConnectionParams.DmnSrvrAddr,
				DomainName = connConfig.ConnectionParams.DomainName,
				LicSrvrAddr = connConfig.ConnectionParams.LicSrvrAddr,
				LocBrokAddr = connConfig.ConnectionParams.LocBrokAddr,
				LoggerAddr = connConfig.ConnectionParams.LoggerAddr,
				AppName = connConfig.ConnectionParams.AppName,
				AppVersion = connConfig.ConnectionParams.AppVersion,
				AdmCallbacks = new AdmCallbackStub(),
				LogFilePath = connConfig.ConnectionParams.LogFilePath
			}
		};
		returnParams.AggregatedMarketDataConnectPoint = connConfig.AggregatedMarketDataConnectPoint;
		returnParams.MarketDataConnectPoint = connConfig.MarketDataConnectPoint;
		returnParams.HistoryConnectPoint = connConfig.HistoryConnectPoint;
		returnParams.TimeSalesConnectPoint = connConfig.TimeSalesConnectPoint;
		returnParams.PnLConnectPoint = connConfig.PnLConnectPoint;
		returnParams.ConnectPoint = connConfig.ConnectPoint;
		// With the plug-in connection on, market data, aggregated market data and history go to
		// local ports. The order, time-and-sales and PnL endpoints keep their values from the map.
		bool usePluginConnection = connector.UsePluginConnection;
		if (usePluginConnection)
		{
			returnParams.MarketDataConnectPoint = "rprotocol://localhost:5001";
			returnParams.AggregatedMarketDataConnectPoint = "rprotocol://localhost:5001";
			returnParams.HistoryConnectPoint = "rprotocol://localhost:5003";
		}
		return returnParams;
	}

	/// <summary>
	/// Returns the map JSON for a server, caching it as maps/&lt;name&gt;.json under the data
	/// folder. A cached copy is used as it is unless it was last written a day or more ago or a
	/// refresh is forced. In those cases a download is tried with the cached text as fallback. An
	/// unknown server throws from GetMapName before any folder or file is touched.
	/// </summary>
	private static string ReadConnectionMap(this ILoggerSource logger, RithmicServerType server, string appDataFolder, bool forceNewMap)
	{
		string mapName = server.GetMapName();
		string mapsFolder = Path.Combine(appDataFolder, "maps");
		if (!Directory.Exists(mapsFolder))
		{
			Directory.CreateDirectory(mapsFolder);
		}
		string mapFilePath = Path.Combine(mapsFolder, mapName + ".json");
		string result;
		if (File.Exists(mapFilePath))
		{
			FileInfo mapInfo = new FileInfo(mapFilePath);
			LoggerHelper.LogDebug(logger, "Checking map {0}/{1}/{2}", new object[]
			{
				mapFilePath,
				mapInfo.LastWriteTime,
				forceNewMap
			});
			result = File.ReadAllText(mapFilePath);
			if (mapInfo.LastWriteTime <= DateTime.Now.AddDays(-1.0) || forceNewMap)
			{
				result = logger.DownloadConnectionMap(mapName, mapFilePath, result);
			}
		}
		else
		{
			// With no cached file there is nothing to fall back on, so a failed first download
			// throws to the caller.
			result = logger.DownloadConnectionMap(mapName, mapFilePath, null);
		}
		return result;
	}

	/// <summary>
	/// Blocks on the async fetch and writes the result to the cache file, which also resets the
	/// file's age. On any failure it rethrows when no fallback is given. Otherwise it logs and
	/// returns the fallback without rewriting the file, so the stale copy triggers another attempt
	/// on the next read.
	/// </summary>
	private static string DownloadConnectionMap(this ILoggerSource logger, string nameOnMap, string appDataFilePath, string failbackResponse)
	{
		try
		{
			string result = logger.FetchConnectionMapAsync(nameOnMap).GetAwaiter().GetResult();
			File.WriteAllText(appDataFilePath, result);
			return result;
		}
		catch (Exception ex)
		{
			if (failbackResponse == null)
			{
				throw;
			}
			LoggerHelper.LogError(logger, "Could not read map from server", ex, true);
			return failbackResponse;
		}
	}

	/// <summary>
	/// Downloads the named map over HTTP GET. A non-success status throws
	/// InvalidOperationException, which DownloadConnectionMap turns into the cached fallback or a
	/// rethrow.
	/// </summary>
	private static async Task<string> FetchConnectionMapAsync(this ILoggerSource logger, string nameOnMap)
	{
		string mapUrl = "https://www.pelvaria.net/rithmic/" + nameOnMap + ".json";
		LoggerHelper.LogDebug(logger, StringTable.nl(1408525440), new object[]
		{
			mapUrl
		});
		HttpClient gatewayMapHttpClient = new HttpClient();
		HttpResponseMessage gatewayMapHttpResponse = await gatewayMapHttpClient.GetAsync(mapUrl);
		LoggerHelper.LogDebug(logger, "Got gateway address map HTTP response ({0})", new object[]
		{
			gatewayMapHttpResponse
		});
		if (!gatewayMapHttpResponse.IsSuccessStatusCode)
		{
			throw new InvalidOperationException("Response for Rithmic gateway address map failed: " + gatewayMapHttpResponse.StatusCode.ToString() + StringTable.nl(1408525630));
		}
		return await gatewayMapHttpResponse.Content.ReadAsStringAsync();
	}

	/// <summary>
	/// Maps each server choice to the name of its connection map file; the same name is used for
	/// the download and for the local cache file. Values without a case throw
	/// ArgumentOutOfRangeException.
	/// </summary>
	private static string GetMapName(this RithmicServerType server)
	{
		string result;
		switch (server)
		{
		case RithmicServerType.RithmicPaperChicago:
			result = "Optimus1_01_Chi";
			break;
		case RithmicServerType.PaperParamsEurope:
			result = "Optimus1_01_Lon_FromNY";
			break;
		case RithmicServerType.PaperParamsFrankfurt:
			result = "Optimus1_01_Fra";
			break;
		case RithmicServerType.PaperParamsHongKong:
			result = "Optimus1_01_HongKong";
			break;
		case RithmicServerType.PaperParamsSydney:
			result = "Optimus1_01_Syd";
			break;
		case RithmicServerType.PaperParamsSingapore:
			result = "Optimus1_01_Sing";
			break;
		case RithmicServerType.PaperParamsTokyo:
			result = "Optimus1_01_Tok";
			break;
		case RithmicServerType.Rithmic01:
			result = "Rithmic01_mod";
			break;
		case RithmicServerType.Rithmic01AuroraArea:
			result = "Rithmic01_AuroraArea";
			break;
		case RithmicServerType.Rithmic01Europe:
			result = "Rithmic01_Lon";
			break;
		case RithmicServerType.Rithmic01Frankfurt:
			result = "Rithmic01_Fra";
			break;
		case RithmicServerType.Rithmic01HongKong:
			result = "Rithmic01_HK";
			break;
		case RithmicServerType.Rithmic01Sydney:
			result = "Rithmic01_Syd";
			break;
		case RithmicServerType.Rithmic01Singapore:
			result = "Rithmic01_Sing";
			break;
		case RithmicServerType.Rithmic01Tokyo:
			result = "Rithmic01_Tok";
			break;
		case RithmicServerType.Rithmic01SaoPaolo:
			result = "Rithmic01_Rio";
			break;
		case RithmicServerType.Rithmic01USEast:
			result = "Rithmic01_US_East";
			break;
		case RithmicServerType.Rithmic01USWest:
			result = "Rithmic01_US_West";
			break;
		case RithmicServerType.Rithmic01MDP3:
			result = "Rithmic01_MDP3";
			break;
		case RithmicServerType.TSTChicago:
			result = "Rithmic_Test_BL_Area";
			break;
		case RithmicServerType.TSTEurope:
			result = "Rithmic_Test_Lon";
			break;
		case RithmicServerType.TSTFrankfurt:
			result = "Rithmic_Test_Fra";
			break;
		case RithmicServerType.TSTSingapore:
			result = "Rithmic_Test_Sing";
			break;
		case RithmicServerType.TSTTokyo:
			result = "Rithmic_Test_TokEquinix1";
			break;
		case RithmicServerType.TstParamsSaoPaolo:
			result = "Optimus1_Test_Rio";
			break;
		case RithmicServerType.MESCapitalChicago:
			result = "MESCapital_Oregon";
			break;
		case RithmicServerType.MESCapitalSingapore:
			result = "MESCapital_Singapore";
			break;
		case RithmicServerType.MESCapitalTokyo:
			result = "MESCapital_Tokyo";
			break;
		case RithmicServerType.SpeedUpChicagoArea:
			result = "SpeedUp_ChicagoArea";
			break;
		case RithmicServerType.UProfitTraderChicagoArea:
			result = "UProfitTrader_ChicagoArea";
			break;
		case RithmicServerType.Test:
			result = "Optimus_Test";
			break;
		case RithmicServerType.TheRenvaTiaChicago:
			result = "WallStreetSolution_ChicagoArea";
			break;
		case RithmicServerType.TheRenvaTiaSeoul:
			result = "WallStreetSolution_Seoul";
			break;
		case RithmicServerType.TheRenvaTiaEurope:
			result = "WallStreetSolution_London";
			break;
		case RithmicServerType.TheRenvaTiaFrankfurt:
			result = "WallStreetSolution_London";
			break;
		case RithmicServerType.TheRenvaTiaHongKong:
			result = "WallStreetSolution_HongKong";
			break;
		case RithmicServerType.TheRenvaTiaMumbai:
			result = "WallStreetSolution_Mumbai";
			break;
		case RithmicServerType.TheRenvaTiaSaoPaolo:
			result = "WallStreetSolution_SaoPAulo";
			break;
		case RithmicServerType.TheRenvaTiaSingapore:
			result = "WallStreetSolution_Singapore";
			break;
		case RithmicServerType.TheRenvaTiaSydney:
			result = "WallStreetSolution_Sydney";
			break;
		case RithmicServerType.TheRenvaTiaTokyo:
			result = "WallStreetSolution_Tokyo";
			break;
		case RithmicServerType.ApexChicagoArea:
			result = "Apex_ChicagoArea";
			break;
		case RithmicServerType.ApexEurope:
			result = "Apex_Europa";
			break;
		case RithmicServerType.ApexFrankfurt:
			result = "Apex_Frankfurt";
			break;
		case RithmicServerType.ApexHongKong:
			result = "Apex_HongKong";
			break;
		case RithmicServerType.ApexMumbai:
			result = "Apex_Mumbai";
			break;
		case RithmicServerType.ApexSaoPaolo:
			result = "Apex_SaoPaulo";
			break;
		case RithmicServerType.ApexSeoul:
			result = "Apex_Seoul";
			break;
		case RithmicServerType.ApexSingapore:
			result = "Apex_Singapore";
			break;
		case RithmicServerType.ApexSydney:
			result = "Apex_Sydney";
			break;
		case RithmicServerType.ApexTokyo:
			result = "Apex_Tokyo";
			break;
		case RithmicServerType.LeelooChicago:
			result = "Leeloo_Chicago";
			break;
		case RithmicServerType.LeelooEurope:
			result = "Leeloo_Europe";
			break;
		case RithmicServerType.LeelooFrankfurt:
			result = "Leeloo_Frankfurt";
			break;
		case RithmicServerType.LeelooHongKong:
			result = "Leeloo_HongKong";
			break;
		case RithmicServerType.LeelooMumbai:
			result = "Leeloo_Mumbai";
			break;
		case RithmicServerType.LeelooSaoPaolo:
			result = "Leeloo_SaoPaulo";
			break;
		case RithmicServerType.LeelooSeoul:
			result = "Leeloo_Seoul";
			break;
		case RithmicServerType.LeelooSingapore:
			result = "Leeloo_Singapore";
			break;
		case RithmicServerType.LeelooSydney:
			result = "Leeloo_Sydney";
			break;
		case RithmicServerType.LeelooTokyo:
			result = "Leeloo_Tokyo";
			break;
		case RithmicServerType.PaperParamsSatelliteLink:
			result = "Optimus1_01_Chi_Sat";
			break;
		case RithmicServerType.PaperParamsColo75:
			result = "Optimus1_01_Chi_COLO";
			break;
		case RithmicServerType.PaperParamsSeoul:
			result = "Rithmic_Seoul_N_Line";
			break;
		case RithmicServerType.PaperParamsMumbai:
			result = "Rithmic_Mumbai";
			break;
		case RithmicServerType.PaperParamsSaoPaolo:
			result = "Rithmic_Rio";
			break;
		case RithmicServerType.Rithmic01Mumbai:
			result = "Rithmic_Mumbai_N_Line";
			break;
		case RithmicServerType.Rithmic01Seoul:
			result = "Rithmic_Seoul_LG_U_Plus";
			break;
		case RithmicServerType.Rithmic01Colo75:
			result = "Rithmic01_NJ_COLO";
			break;
		case RithmicServerType.MESCapitalFrankfurt:
			result = "MESCapital_Frankfurt";
			break;
		case RithmicServerType.MESCapitalMumbai:
			result = "MESCapital_Mumbai";
			break;
		case RithmicServerType.MESCapitalSaoPaolo:
			result = "MESCapital_SaoPaulo";
			break;
		case RithmicServerType.MESCapitalSeoul:
			result = "MESCapital_Seoul";
			break;
		case RithmicServerType.SpeedUpMumbai:
			result = "SpeedUp_Mumbai";
			break;
		case RithmicServerType.SpeedUpSaoPaolo:
			result = "SpeedUp_SaoPaulo";
			break;
		case RithmicServerType.SpeedUpSeoul:
			result = "SpeedUp_Seoul";
			break;
		case RithmicServerType.UProfitTraderMumbai:
			result = "UProfitTrader_Mumbai";
			break;
		case RithmicServerType.UProfitTraderSaoPaolo:
			result = "UProfitTrader_SaoPaulo";
			break;
		case RithmicServerType.UProfitTraderSeoul:
			result = "UProfitTrader_Seoul";
			break;
		case RithmicServerType.TstParamsHongKong:
			result = "Optimus1_Test_HK";
			break;
		case RithmicServerType.TstParamsMumbai:
			result = "Optimus1_Test_Maharashtra";
			break;
		case RithmicServerType.TstParamsSeoul:
			result = "Optimus1_Test_Seoul";
			break;
		case RithmicServerType.TstParamsSydney:
			result = "Optimus1_Test_Syd";
			break;
		case RithmicServerType.FundedFuturesNetwork_Chicago_Area_connection_params:
			result = "FundedFuturesNetwork_Chicago_Area_connection_params";
			break;
		case RithmicServerType.FundedFuturesNetwork_Frankfurt_connection_params:
			result = "FundedFuturesNetwork_Frankfurt_connection_params";
			break;
		case RithmicServerType.FundedFuturesNetwork_Hong_Kong_connection_params:
			result = "FundedFuturesNetwork_Hong_Kong_connection_params";
			break;
		case RithmicServerType.FundedFuturesNetwork_Mumbai_connection_params:
			result = "FundedFuturesNetwork_Mumbai_connection_params";
			break;
		case RithmicServerType.FundedFuturesNetwork_Sao_Paolo_connection_params:
			result = "FundedFuturesNetwork_Sao_Paolo_connection_params";
			break;
		case RithmicServerType.FundedFuturesNetwork_Seoul_connection_params:
			result = "FundedFuturesNetwork_Seoul_connection_params";
			break;
		case RithmicServerType.FundedFuturesNetwork_Singapore_connection_params:
			result = "FundedFuturesNetwork_Singapore_connection_params";
			break;
		case RithmicServerType.FundedFuturesNetwork_Sydney_connection_params:
			result = "FundedFuturesNetwork_Sydney_connection_params";
			break;
		case RithmicServerType.FundedFuturesNetwork_Tokyo_connection_params:
			result = "FundedFuturesNetwork_Tokyo_connection_params";
			break;
		case RithmicServerType.TradeFundrr_Chicago_Area_connection_params:
			result = "TradeFundrr_Chicago_Area_connection_params";
			break;
		case RithmicServerType.TradeFundrr_Europe_connection_params:
			result = "TradeFundrr_Europe_connection_params";
			break;
		case RithmicServerType.TradeFundrr_Frankfurt_connection_params:
			result = "TradeFundrr_Frankfurt_connection_params";
			break;
		case RithmicServerType.TradeFundrr_Hong_Kong_connection_params:
			result = "TradeFundrr_Hong_Kong_connection_params";
			break;
		case RithmicServerType.TradeFundrr_Mumbai_connection_params:
			result = "TradeFundrr_Mumbai_connection_params";
			break;
		case RithmicServerType.TradeFundrr_Sao_Paolo_connection_params:
			result = "TradeFundrr_Sao_Paolo_connection_params";
			break;
		case RithmicServerType.TradeFundrr_Seoul_connection_params:
			result = "TradeFundrr_Seoul_connection_params";
			break;
		case RithmicServerType.TradeFundrr_Singapore_connection_params:
			result = "TradeFundrr_Singapore_connection_params";
			break;
		case RithmicServerType.TradeFundrr_Sydney_connection_params:
			result = "TradeFundrr_Sydney_connection_params";
			break;
		case RithmicServerType.TradeFundrr_Tokyo_connection_params:
			result = "TradeFundrr_Tokyo_connection_params";
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}
		return result;
	}

	/// <summary>
	/// Reads connection settings from the map text by splitting on braces and commas instead of
	/// using a JSON parser, so values must not contain those characters. In each piece holding the
	/// key marker, the key is the text after the first marker up to the first colon. The value is
	/// everything after the first value marker, trimmed. Unknown keys are ignored, a repeated key
	/// keeps its last value, and missing keys leave their fields null.
	/// </summary>
	private static RithmicConnectionParams ParseConnectionMap(string mapJson)
	{
		RithmicConnectionParams configFromMap = new RithmicConnectionParams();
		REngineParams connectionParams = new REngineParams();
		configFromMap.ConnectionParams = connectionParams;
		string[] sectionsFromMap = mapJson.Split(new string[]
		{
			"{",
			"}",
			","
		}, StringSplitOptions.None);
		foreach (string section in sectionsFromMap)
		{
			if (section.Contains(StringTable.nl(1408528999)))
			{
				string key = section.Substring(section.IndexOf(StringTable.nl(1408528999)) + 1).Split(':', StringSplitOptions.None)[0].Trim();
				string value = section.Substring(section.IndexOf(StringTable.nl(1408529023)) + 1).Trim();
				// A market-data entry whose value contains "_demo" is renamed to the aggregated
				// key with the suffix removed. It then fills AggregatedMarketDataConnectPoint
				// instead of MarketDataConnectPoint.
				if (key == StringTable.nl(1408529015))
				{
					if (value.Contains("_demo"))
					{
						key = StringTable.nl(1408528931);
						value = value.Replace("_demo", string.Empty).Trim();
					}
				}
				if (key == StringTable.nl(1408529132))
				{
					connectionParams.DmnSrvrAddr = value;
				}
				else if (key == StringTable.nl(1408529100))
				{
					connectionParams.DomainName = value;
				}
				else if (key == StringTable.nl(1408529069))
				{
					connectionParams.LicSrvrAddr = value;
				}
				else if (key == StringTable.nl(1408529037))
				{
					connectionParams.LocBrokAddr = value;
				}
				else if (key == StringTable.nl(1408529261))
				{
					connectionParams.LoggerAddr = value;
				}
				else if (key == StringTable.nl(1408529266))
				{
					configFromMap.ConnectPoint = value;
				}
				else if (key == StringTable.nl(1408529015))
				{
					configFromMap.MarketDataConnectPoint = value;
				}
				else if (key == StringTable.nl(1408528931))
				{
					configFromMap.AggregatedMarketDataConnectPoint = value;
				}
				else if (key == StringTable.nl(1408529219))
				{
					configFromMap.HistoryConnectPoint = value;
				}
				else if (key == StringTable.nl(1408529234))
				{
					configFromMap.TimeSalesConnectPoint = value;
				}
				else if (key == StringTable.nl(1408529213))
				{
					configFromMap.PnLConnectPoint = value;
				}
			}
		}
		return configFromMap;
	}

	/// <summary>
	/// Unused values become 0. A used value is converted directly, and the explicit
	/// double-to-decimal conversion throws OverflowException for NaN, infinities or magnitudes
	/// beyond decimal range.
	/// </summary>
	public static decimal ToDecimal(this Ignorable<double> value)
	{
		decimal result;
		if (value.Use)
		{
			result = (decimal)value.Value;
		}
		else
		{
			result = 0m;
		}
		return result;
	}

	/// <summary>
	/// NaN and infinities become 0 rather than reaching the decimal conversion, which throws
	/// OverflowException for them; finite values beyond decimal range still throw.
	/// </summary>
	public static decimal ToDecimal(this double value)
	{
		decimal result;
		if (value.IsNanOrInfinity())
		{
			result = 0m;
		}
		else
		{
			result = (decimal)value;
		}
		return result;
	}

	/// <summary>
	/// Adds seconds since the 1970 epoch, then microseconds as fractional milliseconds; ssboe 60
	/// and usecs 1500 give one minute and 1.5 ms past the epoch. The result has
	/// DateTimeKind.Unspecified.
	/// </summary>
	public static DateTime ToDateTime(this int ssboe, int usecs)
	{
		DateTime result = new DateTime(1970, 1, 1);
		result = result.AddSeconds(ssboe);
		return result.AddMilliseconds(usecs / 1000.0);
	}

	/// <summary>
	/// Lazily filters and converts records, overwriting each result's Security with the one passed
	/// in. Nothing runs until the sequence is enumerated, and each enumeration calls the predicate
	/// and converter again.
	/// </summary>
	public static IEnumerable<MarketDepth> ToMarketDepths<T>(this IEnumerable<T> list, Security security, Func<T, bool> predicate, Func<T, MarketDepth> itemConverter)
	{
		foreach (T record in list)
		{
			if (predicate(record))
			{
				MarketDepth value = itemConverter(record);
				value.Security = security;
				yield return value;
			}
		}
	}

	/// <summary>
	/// Converts an ask update, taking the security from the callback context, so Context must hold
	/// a Security or the cast throws.
	/// </summary>
	public static MarketDepth ToMarketDepth(this AskInfo ask)
	{
		return new MarketDepth
		{
			Security = (Security)ask.Context,
			OrdersCount = ask.NumOrders,
			Price = (decimal)ask.Price,
			Time = GetTime(ask.CallbackType, ask.Ssboe, ask.Usecs),
			Volume = (decimal)ask.Size,
			Type = MarketDataType.Ask
		};
	}

	/// <summary>
	/// Converts a bid update the same way as the ask overload, with the Bid type.
	/// </summary>
	public static MarketDepth ToMarketDepth(this BidInfo bid)
	{
		return new MarketDepth
		{
			Security = (Security)bid.Context,
			OrdersCount = bid.NumOrders,
			Price = (decimal)bid.Price,
			Time = GetTime(bid.CallbackType, bid.Ssboe, bid.Usecs),
			Volume = (decimal)bid.Size,
			Type = MarketDataType.Bid
		};
	}

	/// <summary>
	/// Snapshot (Image) callbacks are stamped with the current UTC time truncated to whole seconds.
	/// All other callbacks use the exchange timestamp from ssboe and usecs.
	/// </summary>
	private static DateTime GetTime(CallbackType callbackType, int ssboe, int usecs)
	{
		DateTime result;
		if (callbackType != CallbackType.Image)
		{
			result = ssboe.ToDateTime(usecs);
		}
		else
		{
			int year = DateTime.UtcNow.Year;
			int month = DateTime.UtcNow.Month;
			int day = DateTime.UtcNow.Day;
			int hour = DateTime.UtcNow.Hour;
			int minute = DateTime.UtcNow.Minute;
			result = new DateTime(year, month, day, hour, minute, DateTime.UtcNow.Second);
		}
		return result;
	}

	/// <summary>
	/// Standard futures month letters, January to December. ToLocalSymbol, GetMonthCode and
	/// ToRithmicSymbol all read this table, and a missing month or letter makes them throw.
	/// </summary>
	private static readonly Dictionary<int, string> MonthCodes = new Dictionary<int, string>
	{
		{
			1,
			"F"
		},
		{
			2,
			"G"
		},
		{
			3,
			"H"
		},
		{
			4,
			"J"
		},
		{
			5,
			"K"
		},
		{
			6,
			"M"
		},
		{
			7,
			"N"
		},
		{
			8,
			"Q"
		},
		{
			9,
			"U"
		},
		{
			10,
			"V"
		},
		{
			11,
			"X"
		},
		{
			12,
			"Z"
		}
	};
}
