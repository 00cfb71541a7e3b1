namespace BRARIVIA.Phemex;

using System;
using System.Globalization;
using System.Linq;
using Utils.Common;

public static class PhemexExtensions
{
    /// <summary>
    /// Turns base64url into standard base64 and restores the padding. A length of 1 modulo 4 is
    /// never valid, so it throws.
    /// </summary>
    public static byte[] Base64UrlDecode(this string arg)
	{
	    var s = arg;
	    s = s.Replace('-', '+'); // 62nd char of encoding
	    s = s.Replace('_', '/'); // 63rd char of encoding
	    switch (s.Length % 4) // Pad with trailing '='s
	    {
		    case 0: break; // No pad chars in this case
		    case 2:
			    s += "==";
			    break; // Two pad chars
		    case 3:
			    s += "=";
			    break; // One pad char
		    default:
			    throw new Exception(
				    "Illegal base64url string!");
	    }

	    return Convert.FromBase64String(s);

	}

	/// <summary>
	/// Only the first space-separated token is parsed, so "12.5 USD" gives 12.5; unparsable text
	/// gives 0 instead of throwing.
	/// </summary>
	public static decimal StrToDecimal(this string str)
	{
	    return str.Split(' ')
	             .First()
	             .ToDecimalInvariant(NumberStyles.Float)
	             .GetValueOrDefault();
	}

	/// <summary>
	/// Nanoseconds to milliseconds by integer division, so anything below one millisecond is
	/// truncated.
	/// </summary>
	public static DateTime FromUnixNs(this long ts)
	{
		return (ts / 1000000L).FromUnixTimestampMs();
	}

	/// <summary>A time a push may leave out: a missing one is the Unix epoch.</summary>
	public static DateTime FromUnixNs(this long? ts) => FromUnixNs(ts.GetValueOrDefault());

	/// <summary>
	/// Strings go through the lenient parser and yield 0 on failure; other types may throw from
	/// Convert.ToDecimal.
	/// </summary>
	public static decimal ObjToDecimal(this object value)
	{
		if (value is string valStr)
		{
			return StrToDecimal(valStr);
		}

		return Convert.ToDecimal(value);
	}

	/// <summary>
	/// The platform's state of an order push's <c>ordStatus</c>: waiting orders are pending, working ones
	/// active, filled or cancelled ones done, a rejected one failed.
	/// </summary>
	public static OBVENO.DataFeedsCore.OrderStates ToOrderStatus(this string status) => status switch
	{
		"Created" or "Untriggered" => OBVENO.DataFeedsCore.OrderStates.Pending,
		"New" or "PartiallyFilled" or "Triggered" => OBVENO.DataFeedsCore.OrderStates.Active,
		"Filled" or "Canceled" or "Deactivated" => OBVENO.DataFeedsCore.OrderStates.Done,
		"Rejected" => OBVENO.DataFeedsCore.OrderStates.Failed,
		_ => OBVENO.DataFeedsCore.OrderStates.None,
	};

	/// <summary>
	/// What an order push's <c>execStatus</c> tells of the order: placed, traded, cancelled, replaced,
	/// rejected or expired.
	/// </summary>
	public static OBVENO.DataFeedsCore.ExecutionType ToExecutionType(this string status) => status switch
	{
		"New" or "PendingNew" => OBVENO.DataFeedsCore.ExecutionType.New,
		"PartiallyFilled" or "Filled" or "MakerFill" or "TakerFill" => OBVENO.DataFeedsCore.ExecutionType.Trade,
		"Canceled" or "PendingCancel" => OBVENO.DataFeedsCore.ExecutionType.Canceled,
		"Replaced" or "PendingReplace" => OBVENO.DataFeedsCore.ExecutionType.Replaced,
		"Rejected" or "CreateRejected" => OBVENO.DataFeedsCore.ExecutionType.Rejected,
		"Expired" => OBVENO.DataFeedsCore.ExecutionType.Expired,
		_ => OBVENO.DataFeedsCore.ExecutionType.None,
	};

	/// <summary>The direction of an order push's <c>side</c>.</summary>
	public static OBVENO.DataFeedsCore.OrderDirections ToOrderCondition(this string side) =>
		side == "Sell" ? OBVENO.DataFeedsCore.OrderDirections.Sell : OBVENO.DataFeedsCore.OrderDirections.Buy;

	/// <summary>
	/// Sum of real-value amounts (Rv, given as text) of a portfolio's currency; the currency's
	/// value scale applies to Ev amounts only, so it leaves these as they are.
	/// </summary>
	public static decimal RvToUsdAmount(this decimal valueScale, OBVENO.DataFeedsCore.Portfolio portfolio, params string[] amounts)
	{
		return amounts.Sum(a => string.IsNullOrEmpty(a) ? 0m : StrToDecimal(a));
	}
}
