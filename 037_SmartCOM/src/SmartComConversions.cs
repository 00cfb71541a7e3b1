/*
 * Converts values between SmartCOM3Lib types and the data-feed core enums, in both directions. It
 * covers security class strings, option codes, order actions, order types, validity and order
 * states. The string conversions never throw: unknown input becomes Stock or comes back unchanged.
 * Every enum conversion throws ArgumentOutOfRangeException on a value it does not list. Some round
 * trips lose detail: Cover and Short fold into Buy and Sell, and a Gtc validity comes back as no
 * expiration date.
 */
using OBVENO.DataFeedsCore;

using BRARIVIA.SmartCOM;

using SmartCOM3Lib;

using System;

internal static class SmartComConversions
{
    public static SecType ToSecType(this string info)
    {
        switch (info)
        {
            // Any class not listed here, including null, falls to the default and is treated as
            // Stock.
            case "SEC_CLASS_FUTURES":
                return SecType.Futures;
            case "SEC_CLASS_OPTIONS":
            case "SEC_CLASS_OPTIONS_VOLATILITY":
                return SecType.Option;
            default:
                return SecType.Stock;
        }
    }

    /// <summary>
    /// Only the two option codes are rewritten; any other string, null included, is returned as
    /// given.
    /// </summary>
    public static string NormalizeSecurityCode(this string info)
    {
        return info switch
        {
            "OPT_CALL" => "Call",
            "OPT_PUT" => "Put",
            _ => info
        };
    }

    public static TradeDirection ToTradeDirection(this SmartCOM3Lib.StOrder_Action orderAction)
    {
        // Cover is grouped with Buy and Short with Sell, so the result shows only the side of the
        // trade; any other action throws.
        return orderAction switch
        {
            StOrder_Action.StOrder_Action_Buy or StOrder_Action.StOrder_Action_Cover => TradeDirection.Buy,
            StOrder_Action.StOrder_Action_Sell or StOrder_Action.StOrder_Action_Short => TradeDirection.Sell,
            _ => throw new ArgumentOutOfRangeException(nameof(orderAction)),
        };
    }

    /// <summary>
    /// Only Buy and Sell are mapped, so orders built here never carry Cover or Short.
    /// </summary>
    public static StOrder_Action ToSmartComAction(this OrderDirections orderDirections)
    {
        switch (orderDirections)
        {
            case OrderDirections.Buy:
                return StOrder_Action.StOrder_Action_Buy;
            case OrderDirections.Sell:
                return StOrder_Action.StOrder_Action_Sell;
        }

        // Reached for any direction other than Buy or Sell.
        throw new ArgumentOutOfRangeException(nameof(orderDirections));
    }

    public static StOrder_Type ToSmartComOrderType(this OrderTypes orderType)
    {
        switch (orderType)
        {
            case OrderTypes.Market:
                return StOrder_Type.StOrder_Type_Market;
            case OrderTypes.Limit:
                return StOrder_Type.StOrder_Type_Limit;
            case OrderTypes.Stop:
                return StOrder_Type.StOrder_Type_Stop;
            case OrderTypes.StopLimit:
                return StOrder_Type.StOrder_Type_StopLimit;
            default: throw new ArgumentOutOfRangeException(nameof(orderType));
        }
    }

    /// <summary>
    /// Day is chosen only when the value equals DateTime.Today exactly, which is midnight of the
    /// current date. Today at 18:00, tomorrow, or null all give Gtc.
    /// </summary>
    public static StOrder_Validity ToSmartComValidity(this DateTime? dateTime)
    {
        return dateTime.HasValue && dateTime.Value == DateTime.Today
            ? StOrder_Validity.StOrder_Validity_Day
            : StOrder_Validity.StOrder_Validity_Gtc;
    }

    /// <summary>
    /// Day maps to the date at the time of the call, not the date the order was placed. Gtc maps to
    /// null, which turns back into Gtc in ToSmartComValidity.
    /// </summary>
    public static DateTime? ToExpirationDate(this StOrder_Validity stOrder_Validity)
    {
        switch (stOrder_Validity)
        {
            case StOrder_Validity.StOrder_Validity_Day:
                return DateTime.Today;
            case StOrder_Validity.StOrder_Validity_Gtc:
                return null;
            default: throw new ArgumentOutOfRangeException(nameof(stOrder_Validity));
        }
    }

    /// <summary>
    /// Reverses ToSmartComOrderType for the same four types; anything else throws.
    /// </summary>
    public static OrderTypes ToOrderType(this StOrder_Type stOrderType)
    {
        switch (stOrderType)
        {
            case StOrder_Type.StOrder_Type_Market:
                return OrderTypes.Market;
            case StOrder_Type.StOrder_Type_Limit:
                return OrderTypes.Limit;
            case StOrder_Type.StOrder_Type_Stop:
                return OrderTypes.Stop;
            case StOrder_Type.StOrder_Type_StopLimit:
                return OrderTypes.StopLimit;
            default: throw new ArgumentOutOfRangeException(nameof(stOrderType));
        }
    }

    /// <summary>
    /// Преобразует действие в соответствующую ему сторону
    /// </summary>
    /// <param name="orderAction">Действие</param>
    /// <returns>Сторона</returns>
    public static OrderDirections ToOrderDirection(this StOrder_Action orderAction)
    {
        // Groups actions the same way as ToTradeDirection but returns OrderDirections, so Cover
        // reads as Buy and Short as Sell.
        switch (orderAction)
        {
            case StOrder_Action.StOrder_Action_Buy or StOrder_Action.StOrder_Action_Cover:
                return OrderDirections.Buy;
            case StOrder_Action.StOrder_Action_Sell or StOrder_Action.StOrder_Action_Short:
                return OrderDirections.Sell;
            default: throw new ArgumentOutOfRangeException(nameof(orderAction));
        }
    }

    /// <summary>
    /// Sorts each SmartCOM order state into Failed, None, Active or Done.
    /// </summary>
    public static OrderStates ToOrderState(this StOrder_State stOrderState)
    {
        switch (stOrderState)
        {
            // Broker-side and system rejections, plus a counterparty cancel, count as failures,
            // unlike a plain or system cancel, which is Done.
            case StOrder_State.StOrder_State_ContragentReject or
                 StOrder_State.StOrder_State_ContragentCancel or
                 StOrder_State.StOrder_State_SystemReject:
                return OrderStates.Failed;

            // Submitted and pending orders map to None rather than Failed or Done.
            case StOrder_State.StOrder_State_Submited or
                 StOrder_State.StOrder_State_Pending:
                return OrderStates.None;

            // A partly filled order still counts as Active, the same as an open one.
            case StOrder_State.StOrder_State_Open or
                 StOrder_State.StOrder_State_Partial:
                return OrderStates.Active;

            // Fills, expiries and cancels all become Done, so Done alone does not tell whether the
            // order executed.
            case StOrder_State.StOrder_State_Expired or
                 StOrder_State.StOrder_State_Cancel or
                 StOrder_State.StOrder_State_SystemCancel or
                 StOrder_State.StOrder_State_Filled:
                return OrderStates.Done;

            // A state not listed above throws rather than getting a default.
            default: throw new ArgumentOutOfRangeException(nameof(stOrderState));
        }
    }
}
