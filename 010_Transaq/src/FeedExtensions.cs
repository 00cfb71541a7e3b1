/*
 * Converts between the broker's XML messages and the feed's domain types in both directions. The
 * parsing helpers read attributes and child elements of an XElement and map text codes to
 * TradeDirection, TPlusLimits, SecType, Currencies and OrderStates, returning a fallback value for
 * codes they don't recognize. The order builders go the other way and build XML command strings by
 * concatenation: each starts with a security block from GetMarket and GetSecId, appends the union
 * element through WriteCommon, then adds the side, price, quantity and expiry elements. The
 * portfolio helpers keep DepoName as a comma-separated list of account names.
 */
using OBVENO.DataFeedsCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Utils.Common;
using Utils.Common.Collections;

using OrderStates = OBVENO.DataFeedsCore.OrderStates;
using TradeDirection = OBVENO.DataFeedsCore.TradeDirection;

static class FeedExtensions
{
	/// <summary>
	/// ToSecType returns this for any market name its switch doesn't list. It is a cast of a
	/// negative number rather than a named enum member, so callers must compare against this field.
	/// </summary>
	public static readonly SecType UnknownSecType = (SecType)(-1);

	/// <summary>
	/// ToSecType returns this for one exchange code it recognizes but has no SecType for, so
	/// callers can tell that case apart from a wholly unknown name.
	/// </summary>
	public static readonly SecType UnmappedSecType = (SecType)(-2);

	public static string GetAttributeValue(this XElement elm, string name)
	{
		if (elm is null)
			throw new ArgumentNullException( nameof(elm) );

		var elem = elm.Attribute(name);

		if (elem is null)
			return null;

		return elem.Value;
	}

	public static string GetChildValue(this XElement elm, string name)
	{
		if (elm is null)
			throw new ArgumentNullException( nameof( elm ) );

		var elem = elm.Element(name);

		if (elem is null)
			return null;

		return elem.Value;
	}

	/// <summary>
	/// Despite the parameter name, this looks for a child element named bool and checks whether its
	/// attribute named enumName reads true. A missing bool element gives false.
	/// </summary>
	public static bool IsChildValueEqual(this XElement elm, string enumName)
	{
		if (elm is null)
			throw new ArgumentNullException( nameof( elm ) );

		var elem = elm.Element( "bool" );

		return elem is null ? false : elem.GetAttributeValue( enumName ).CompareInvariant( "true" );
	}

	/// <summary>
	/// A missing element, or any text other than buy or sell in any letter case, yields Between, so
	/// unexpected side codes never throw.
	/// </summary>
	public static TradeDirection GetTradeDirection(this XElement elm, string elemName)
	{
		if (elm is null)
			throw new ArgumentNullException( nameof( elm ) );

		var elem = elm.Element( elemName );

		if (elem is null)
			return TradeDirection.Between;

		switch (elem.Value.ToLowerInvariant())
		{
			case "buy":
				return TradeDirection.Buy;

			case "sell":
				return TradeDirection.Sell;

			default:
				return TradeDirection.Between;
		}
	}

	/// <summary>
	/// A missing or blank t_plus counts as No. A non-blank value outside the listed ones returns
	/// null rather than a guess, which is why the result is nullable.
	/// </summary>
	public static TPlusLimits? GetTPlusLimits(this XElement elm)
	{
		if (elm is null)
			throw new ArgumentNullException( nameof( elm ) );

		var tPlus = elm.GetChildValue( "t_plus" );

		if (tPlus.IsNullOrWhiteSpace() )
			return TPlusLimits.No;

		switch (tPlus.ToUpperInvariant())
		{
			case "НЕТ":
				return TPlusLimits.No;

			case "T_PLUS_NO_ALT":
				return TPlusLimits.No;

			case "ДА":
				return TPlusLimits.Yes;

			case "ТОЛЬКО ИСХОДЯЩИЕ ИЗ ТЕРМИНАЛА":
				return TPlusLimits.Outgoing;

			default:
				return null;
		}
	}

	public static T ParseValue<T>(object element)
	{
		Type t = typeof(T);

		// Formats are tried in order: the keyword for today's midnight, then a full date and time,
		// then a time of day added to today's date, and last a date alone. ParseExact throws if
		// none of them matched. For example, "9:5:3" matches h:m:s and yields today at 09:05:03.
		if (t == typeof( DateTime ))
		{
			string dtStr = (string)element;
			DateTime dt;

			if (dtStr.CompareInvariant( "СЕГОДНЯ" ))
			{
				dt = DateTime.Now.Date;
			}
			else if (DateTime.TryParseExact( dtStr, "dd.MM.yyyy HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out var res ))
			{
				// The parsed timestamp already carries a time of day and is used as is.
				dt = res;
			}
			else if (TimeSpan.TryParseExact( dtStr, "h\\:m\\:s", null, out var ts ) ||
						TimeSpan.TryParseExact( dtStr, "hh\\:mm\\:ss", null, out ts ))
			{
				var now = DateTime.Now;
				dt = now.Date + ts;
			}
			else
			{
				dt = DateTime.ParseExact( dtStr, "dd.MM.yyyy", null );
			}

			return (T)(object)dt;
		}
		else if (t == typeof( decimal ))
		{
			// NumberStyles.Any with the invariant culture makes the period the decimal separator
			// and accepts commas as group separators, so "1,234.5" parses as 1234.5.
			return (T)(object)decimal.Parse( (string)element, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture );
		}

		// Every other type goes through Convert.ChangeType, which throws if the conversion isn't
		// supported.
		return (T)Convert.ChangeType( element, t, System.Globalization.CultureInfo.InvariantCulture );
	}

	/// <summary>
	/// The match ignores letter case, and a null name throws when ToUpperInvariant is called on it.
	/// </summary>
	public static SecType ToSecType(this string marketName)
	{
		switch (marketName.ToUpperInvariant())
		{
			case "ФОРТС":
				return SecType.Future;

			case "ФОНДОВЫЙ РЫНОК":
			case "TQBR":
				return SecType.Stock;

			case "MOEX_EQBR":
				return UnmappedSecType;

			default:
				return UnknownSecType;
		}
	}

	/// <summary>
	/// Any code other than the three listed, including an unknown one, falls back to RUB.
	/// </summary>
	public static Currencies ToCurrency(this string currency)
	{
		switch (currency.ToUpperInvariant())
		{
			case "USD":
				return Currencies.USD;

			case "RUB":
				return Currencies.RUB;

			case "EUR":
				return Currencies.EUR;

			default:
				return Currencies.RUB;
		}
	}

	/// <summary>
	/// Status codes fall into three buckets. reject_cancel and reject_move map to Active, not
	/// Failed.
	/// </summary>
	public static OrderStates ToOrderState(this string state)
	{
		switch (state.ToLowerInvariant())
		{
			case "active":
			case "wait": return OrderStates.Active;
			case "ok": return OrderStates.Done;
			case "killed": return OrderStates.Done;
			case "cancelled": return OrderStates.Done;
			case "denied": return OrderStates.Failed;
			case "disabled": return OrderStates.Failed;
			case "rejected": return OrderStates.Failed;
			case "reject_cancel": return OrderStates.Active;
			case "reject_move": return OrderStates.Active;
			case "watching": return OrderStates.Active;
			default: return OrderStates.None;
		}
	}

	/// <summary>
	/// Builds a neworder command. The elements come in this order: security, union, price, quantity
	/// and side. An expiry follows only for FORTS exchanges, and forEdit adds cancelbefore false.
	/// </summary>
	public static string BuildLimitOrderText(this Order order, bool forEdit, Dictionary<string,string> securityCodeMap)
	{
		var sec = order.Security;
		string market = GetMarket( sec );
		string secId = GetSecId( sec, securityCodeMap );
		var contents = $"<command id=\"neworder\"><security><board>{market}</board><seccode>{secId}</seccode></security>";
		WriteCommon( order, ref contents );

		contents += $"<price>{order.Price.ToInvariantString()}</price>";
		// Normalize drops trailing zeros, so a quantity of 5.000 is written as 5.
		contents += $"<quantity>{order.QuantityToFill.Normalize().ToString()}</quantity>";

		if (order.Direction == OrderDirections.Buy)
			contents += $"<buysell>B</buysell>";
		else
			contents += $"<buysell>S</buysell>";

		contents += "<!-- order options -->";
		contents += GetExpiry( order, sec.Exchange );

		if (forEdit)
			contents += $"<cancelbefore>false</cancelbefore>";

		contents += $"</command>";

		return contents;
	}

	/// <summary>
	/// Builds a market order. For FORTS securities no bymarket flag is written: a buy is priced at
	/// the security's MaxPrice and a sell at its MinPrice. For example, a sell with MinPrice 90
	/// sends price 90. Other markets send bymarket true instead.
	/// </summary>
	public static string BuildPricedOrderText(this Order order, bool forEdit, Dictionary<string,string> securityCodeMap)
	{
		var sec = order.Security;
		string market = GetMarket(sec);
		string secId = GetSecId( order.Security, securityCodeMap );
		var contents = $"<command id=\"neworder\"><security><board>{market}</board><seccode>{secId}</seccode></security>";
		WriteCommon( order, ref contents );

		if (sec.IsForts())
		{
			contents += $"<price>{(order.Direction == OrderDirections.Buy ? sec.MaxPrice : sec.MinPrice).ToInvariantString()}</price>";
			contents += $"<activate>false</activate>";
		}
		else
		{
			contents += $"<bymarket>true</bymarket>";
			contents += "<!-- order options -->";
		}

		contents += $"<quantity>{order.QuantityToFill.Normalize().ToString()}</quantity>";

		if (order.Direction == OrderDirections.Buy)
			contents += $"<buysell>B</buysell>";
		else
			contents += $"<buysell>S</buysell>";

		contents += GetExpiry( order, sec.Exchange );

		if (forEdit)
			contents += $"<cancelbefore>false</cancelbefore>";

		contents += $"</command>";

		return contents;
	}

	/// <summary>
	/// Builds a neworder_cond command. TriggerPrice is written as the condition price. A plain Stop
	/// order then executes at market; any other type adds a second price element holding the limit
	/// price.
	/// </summary>
	public static string BuildStopOrderText(this Order order, bool forEdit, Dictionary<string,string> securityCodeMap)
	{
		var sec = order.Security;
		string market = GetMarket(sec);
		string secId = GetSecId(order.Security, securityCodeMap);
		var contents = $"<command id=\"neworder_cond\"><security><board>{market}</board><seccode>{secId}</seccode></security>";
		WriteCommon( order, ref contents );

		if (order.Direction == OrderDirections.Buy)
			contents += $"<buysell>B</buysell>";
		else
			contents += $"<buysell>S</buysell>";

		contents += GetTIF( order );
		contents += GetExpiry( order, sec.Exchange );
		contents += "<!-- condition -->";

		contents += $"<price>{order.TriggerPrice.ToInvariantString()}</price>";

		if (order.Type == OrderTypes.Stop)
			contents += $"<bymarket>true</bymarket>";
		else
			contents += $"<bymarket>false</bymarket><price>{order.Price.ToInvariantString()}</price>";

		contents += $"<quantity>{order.QuantityToFill.Normalize().ToString()}</quantity>";

		if (forEdit)
			contents += $"<cancelbefore>false</cancelbefore>";

		contents += $"<dontcheckcredit>true</dontcheckcredit>";

		contents += $"</command>";

		return contents;
	}

	/// <summary>
	/// Builds a cancelorder command that names the order only by its transaction id.
	/// </summary>
	public static string ToExtIdText(this long orderId)
	{
		return $"<command id=\"cancelorder\"><transactionid>{orderId.ToString()}</transactionid></command>";
	}

	public static string ToOrderIdText(this long orderId)
	{
		return $"<command id=\"cancelstoporder\"><transactionid>{orderId.ToString()}</transactionid></command>";
	}

	/// <summary>
	/// Builds a moveorder command that sets a new price and quantity on the order with the given
	/// transactionId.
	/// </summary>
	public static string BuildOrderLine(this Order order, long transactionId)
	{
		var contents = $"<command id=\"moveorder\"><transactionid>{transactionId.ToString()}</transactionid>" +
			$"<price>{order.Price.ToInvariantString()}</price>" +
			$"<quantity>{order.QuantityToFill.Normalize().ToString()}</quantity>" +
			"<!-- move options -->" +
			$"</command>";

		return contents;
	}

	/// <summary>
	/// Concatenating null gives an empty string, so a missing child leaves its side of the key
	/// blank. For example, userid A1 with no t_plus gives "A1:".
	/// </summary>
	public static string GetCombinedKey(this XElement taqMsg)
	{
		var id = taqMsg.GetChildValue( "userid" );

		string client = taqMsg.GetChildValue( "t_plus" );

		var token = id + ":" + client;

		return token;
	}

	/// <summary>
	/// A missing or blank expdate gives null. Any other value is read as day.month.year.
	/// </summary>
	public static DateTime? GetExpiryDate(this XElement taqMsg)
	{
		var expiryDate = taqMsg.GetChildValue( "expdate" );

		if (expiryDate.IsNullOrWhiteSpace() )
			return null;

		var result = expiryDate.ToDateTimeInvariant( "dd.MM.yyyy" );

		return result;
	}

	/// <summary>
	/// When clientTransactionId is true, the first clientransaction descendant is searched instead
	/// of the message itself. If there is none, the result is null through the null-conditional
	/// call.
	/// </summary>
	public static string GetFirstDescendantValue(this XElement taqMsg, bool clientTransactionId)
	{
		if (clientTransactionId)
			taqMsg = (XElement)taqMsg.Descendants( "clientransaction" ).FirstOrDefault();

		return taqMsg?.GetChildValue( "transactionid" );
	}

	/// <summary>
	/// The transaction id must start with id=. The remainder is then parsed as hexadecimal, so
	/// "id=1A" yields 26. Any other form returns null.
	/// </summary>
	public static long? GetHexLong(this XElement taqMsg, bool clientTransactionId)
	{
		if (clientTransactionId)
			taqMsg = (XElement)taqMsg.Descendants( "clientransaction" ).FirstOrDefault();

		var transactionId = taqMsg?.GetChildValue( "transactionid" );

		if (transactionId.IsNullOrWhiteSpace() || transactionId.StartsWithInvariant( "id=" ) == false)
			return null;

		return transactionId.Replace( "id=", string.Empty ).ToInt64Invariant( System.Globalization.NumberStyles.HexNumber );
	}

	/// <summary>
	/// The first account name is stored directly, and later ones are appended only if absent.
	/// Adding A, then B, then A leaves "A,B".
	/// </summary>
	public static void AddDepoName(this Portfolio portfolio, string accountName)
	{
		if (portfolio is null)
			throw new ArgumentNullException( nameof( portfolio ) );

		if (accountName is null)
			throw new ArgumentNullException( nameof( accountName ) );

		if (portfolio.DepoName is not null)
		{
			if (portfolio.HasDepoName(accountName) == false)
				portfolio.DepoName += $",{accountName}";
		}
		else
		{
			portfolio.DepoName = accountName;
		}
	}

	public static bool HasDepoName(this Portfolio portfolio, string accountName)
	{
		if (portfolio is null)
			throw new ArgumentNullException( nameof( portfolio ) );

		if (accountName is null)
			throw new ArgumentNullException( nameof( accountName ) );

		if (portfolio.DepoName is null)
			return false;

		// Splitting on commas makes this an exact match per name, so "AB" does not count as
		// containing "A".
		return portfolio.DepoName.Split( ',' ).Contains( accountName );
	}

	#region Private Methods

	/// <summary>
	/// Securities on the one exchange code handled specially are sent with the code looked up in
	/// securityCodeMap. Every other security is sent with its own Code.
	/// </summary>
	private static string GetSecId(Security sec, IDictionary<string,string> securityCodeMap)
	{
		return sec.Exchange.CompareInvariant("MOEX_EQBR") ?
			securityCodeMap.TryGetValue( sec.Code ) :
			sec.Code;
	}

	/// <summary>
	/// The same special exchange code is sent as board TQBR. Every other exchange name is used as
	/// the board unchanged.
	/// </summary>
	private static string GetMarket(Security sec)
	{
		return sec.Exchange.CompareInvariant( "MOEX_EQBR" ) ?
			"TQBR" :
			sec.Exchange;
	}

	/// <summary>
	/// Non-FORTS exchanges get no expiry elements. Without an ExpiryDate, the date written is today
	/// plus 360 days.
	/// </summary>
	private static string GetExpiry(Order order, string exchange)
	{
		if (exchange.IsFortsExchange() == false)
			return string.Empty;

		if (order.ExpiryDate != null)
			return "<period>T</period><bymarket>0</bymarket><expdate>" + order.ExpiryDate.Value.Date + "</expdate>";

		return $"<period>T</period><bymarket>0</bymarket><expdate>{DateTime.Today.AddDays(360)}</expdate>";
	}

	/// <summary>
	/// Picks the time in force: an expiry of today gives D, another date gives ext with that date,
	/// and no date gives GTC.
	/// </summary>
	private static string GetTIF(Order order)
	{
		return order.ExpiryDate == DateTime.Today
			? "<period>D</period>"
			: order.ExpiryDate != null ? "<period>ext</period><expdate>" + order.ExpiryDate.Value.Date + "</expdate>" : "<period>GTC</period>";
	}

	/// <summary>
	/// The union element carries Portfolio.Data when it is set, and order.AccountID otherwise.
	/// </summary>
	private static void WriteCommon(Order order, ref string contents)
	{
		if (order.Portfolio.Data is null)
			contents += "<union>" + order.AccountID + "</union>";
		else
			contents += "<union>" + order.Portfolio.Data + "</union>";
	}

	#endregion
}
