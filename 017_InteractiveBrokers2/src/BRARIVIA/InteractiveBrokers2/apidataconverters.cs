/*
 * Translates between the broker's text codes for time in force, order type and order status and
 * the core library's nullable expiry dates and enums.
 */
using OBVENO.DataFeedsCore;
using System;

namespace BRARIVIA.InteractiveBrokers2
{
    public class ApiDataConverters
    {
        /// <summary>
        /// DateTime.MinValue marks good-till-cancelled. GTD, like any unknown code, yields null,
        /// because no date is passed in.
        /// </summary>
        public static DateTime? GetExpiryDate(string tif)
        {
            if (tif == "DAY")
                return DateTime.Today;
            if (tif == "GTC")
                return DateTime.MinValue;
            if (tif == "GTD")
                return new DateTime?();
            return new DateTime?();
        }

        public static string GetOrderType(OrderTypes type)
        {
            // The switch always replaces this Limit start value. Unmapped kinds become the name of
            // OrderType.None.
            OrderType orderType = OrderType.Limit;
            switch (type)
            {
                case OrderTypes.Market:
                    orderType = OrderType.Market;
                    break;
                case OrderTypes.Limit:
                    orderType = OrderType.Limit;
                    break;
                case OrderTypes.Stop:
                    orderType = OrderType.Stop;
                    break;
                case OrderTypes.StopLimit:
                    orderType = OrderType.StopLimit;
                    break;
                default:
                    orderType = OrderType.None;
                    break;
            }
            return orderType.ToString();
        }

        /// <summary>
        /// Reverses the string overload: today gives DAY, MinValue gives GTC and null gives GTD.
        /// Any other date, including an earlier day, falls back to DAY.
        /// </summary>
        public static string GetExpiryDate(DateTime? tif)
        {
            if (tif == DateTime.Today)
                return "DAY";
            if (tif == DateTime.MinValue)
                return "GTC";
            if (!tif.HasValue)
                return "GTD";
            return "DAY";
        }

        public static OrderTypes GetOrderType(string type)
        {
            // Matching is exact and case-sensitive against OrderType member names, so StopLimit
            // maps but stoplimit returns Unknown.
            if (type == OrderType.Market.ToString())
                return OrderTypes.Market;
            if (type == OrderType.Limit.ToString())
                return OrderTypes.Limit;
            if (type == OrderType.Stop.ToString())
                return OrderTypes.Stop;
            if (type == OrderType.StopLimit.ToString())
                return OrderTypes.StopLimit;
            return OrderTypes.Unknown;
        }

        public static OrderStates GetState(string status)
        {
            // Pending states, the empty string and unknown codes give None. Submitted and
            // PartialFilled are Active. Filled and every cancel code, PendingCancel included, are
            // Done. Only Inactive is Failed.
            switch (status)
            {
                case "":
                    return OrderStates.None;
                case "Pending":
                case "PendingSubmit":
                case "PreSubmitted":
                    return OrderStates.None;
                case "Submitted":
                    return OrderStates.Active;
                case "PartialFilled":
                    return OrderStates.Active;
                case "Filled":
                    return OrderStates.Done;
                case "Cancelled":
                case "PendingCancel":
                    return OrderStates.Done;
                case "API Cancelled":
                    return OrderStates.Done;
                case "Inactive":
                    return OrderStates.Failed;
                default:
                    return OrderStates.None;
            }
        }
    }
}
