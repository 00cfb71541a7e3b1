/*
 * Converts between Whitebit's REST and stream messages and the connector's own types. A REST order
 * is reshaped into the stream's order form so both share one handling path. Raw stream JSON is
 * deserialized with the given converter; method pushes then have their payload parameter replaced
 * in place by a typed object. Smaller helpers read error text, deal arrays, decimal strings and
 * epoch seconds, test for a spot portfolio, and copy risk records.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BRARIVIA.Whitebit.RestMessages;
using BRARIVIA.Whitebit.WsMessages;
using BRARIVIA.Whitebit.WsMessages.Enums;
using BRARIVIA.Whitebit.WsMessages.Pushes;
using Utils.Common;

namespace BRARIVIA.Whitebit
{
    public static class WhitebitExtensions
    {
        /// <summary>
        /// Each error's values are joined first, then all errors are joined with the same
        /// separator. When Errors is null, the plain Message is returned instead.
        /// </summary>
        public static string GetErrorString(this RestResponse res)
        {
            if (res.Errors != null)
            {
                return string.Join(ResourceStrings.GetString(-1222489501), res.Errors.Select(error => string.Join(ResourceStrings.GetString(-1222489501), error.Value)));
            }
            return res.Message;
        }

        /// <summary>
        /// Only the limit, stop-market and stop-limit kinds are produced, each accepting two type
        /// strings. Any other type or side throws ArgumentOutOfRangeException carrying the
        /// offending text. Ctime and Mtime both take the order's single Timestamp.
        /// </summary>
        public static WsOrder ToWsOrder(this WhitebitOrder order)
        {
            return new WsOrder
            {
                Price = order.Price,
                ClientOrderId = order.ClientOrderId,
                Type = ((order.Type == ResourceStrings.GetString(-1222489494) || order.Type == ResourceStrings.GetString(-1222489474)) ? WsOrderType.Limit : ((order.Type == ResourceStrings.GetString(-1222489589) || order.Type == ResourceStrings.GetString(-1222489575)) ? WsOrderType.StopMarket : ((order.Type == ResourceStrings.GetString(-1222489539) || order.Type == ResourceStrings.GetString(-1222489652)) ? WsOrderType.StopLimit : throw new ArgumentOutOfRangeException(ResourceStrings.GetString(-1222489628) + order.Type)))),
                Market = order.Market,
                Amount = order.Amount,
                ActivationPrice = order.ActivationPrice,
                Ctime = order.Timestamp,
                Mtime = order.Timestamp,
                DealFee = order.DealFee,
                DealMoney = order.DealMoney,
                DealStock = order.DealStock,
                Id = order.OrderId,
                Left = order.Left,
                MakerFee = order.MakerFee,
                Side = ((order.Side == ResourceStrings.GetString(-1222491734)) ? WsOrderSide.Buy : ((order.Side == ResourceStrings.GetString(-1222491739)) ? WsOrderSide.Sell : throw new ArgumentOutOfRangeException(ResourceStrings.GetString(-1222489607) + order.Side))),
                TakerFee = order.TakerFee
            };
        }

        public static string Base64Encode(this string plainText)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(plainText));
        }

        /// <summary>
        /// Reads the value as seconds since 1970-01-01 00:00; for example, 86400 gives 1970-01-02
        /// 00:00. The result has an unspecified DateTimeKind.
        /// </summary>
        public static DateTime SecondsToUnix(this decimal time)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds((double)time);
        }

        /// <summary>
        /// The converter chooses the concrete type. Anything that is not a WsDefaultPush is
        /// returned unchanged, while pushes get their payload typed by ConvertWsPush.
        /// </summary>
        public static object DeserializeMessage(string message, WhitebitJsonConverter jsonConverter)
        {
            IConvertibleData data = JsonConvert.DeserializeObject<IConvertibleData>(message, new JsonConverter[] { jsonConverter });
            WsDefaultPush push = data as WsDefaultPush;
            if (push == null)
            {
                return data;
            }
            return ConvertWsPush(push);
        }

        /// <summary>
        /// Needs exactly nine elements and returns null otherwise; the first eight are mapped by
        /// position. The direct casts need the boxed values to already be long or string, or they
        /// throw InvalidCastException. Time goes through Convert.ToDecimal and so accepts any
        /// numeric type.
        /// </summary>
        public static WsDeal ToDeal(this object[] objDeal)
        {
            if (objDeal.Length != 9)
            {
                return null;
            }
            WsDeal wsDeal = new WsDeal();
            wsDeal.Id = (long)objDeal[0];
            wsDeal.Time = Convert.ToDecimal(objDeal[1]);
            wsDeal.Market = (string)objDeal[2];
            wsDeal.OrderId = (long)objDeal[3];
            wsDeal.Price = (string)objDeal[4];
            wsDeal.Amount = (string)objDeal[5];
            wsDeal.Fee = (string)objDeal[6];
            wsDeal.ClientId = (string)objDeal[7];
            return wsDeal;
        }

        /// <summary>
        /// Mutates the push in place and returns the same instance. One method passes through
        /// untouched. Among array payloads only the trades method is handled and anything else
        /// throws NotImplementedException. A payload that is neither an array nor an object throws
        /// ArgumentOutOfRangeException naming the method.
        /// </summary>
        public static object ConvertWsPush(this WsDefaultPush pushMessage)
        {
            string method = pushMessage.Method;
            if (method == ResourceStrings.GetString(-1222491959))
            {
                return pushMessage;
            }
            object data = pushMessage.Params[1];
            if (data is JArray array)
            {
                if (method == ResourceStrings.GetString(-1222491799))
                {
                    pushMessage.Params[1] = array.ToObject<List<WsTrade>>();
                    return pushMessage;
                }
                throw new NotImplementedException();
            }
            if (!(data is JObject jObject))
            {
                throw new ArgumentOutOfRangeException(ResourceStrings.GetString(-1222489698) + method);
            }
            if (method == ResourceStrings.GetString(-1222491899))
            {
                pushMessage.Params[1] = jObject.ToObject<WsDom>();
                return pushMessage;
            }
            if (method == ResourceStrings.GetString(-1222491886))
            {
                // The order state in Params[0] becomes a WsOrderState, with a missing value
                // treated as 0. Enum.ToObject does not check that the number has a named member.
                pushMessage.Params[0] = (WsOrderState)Enum.ToObject(typeof(WsOrderState), Convert.ToInt32(pushMessage.Params[0] ?? ((object)0)));
                pushMessage.Params[1] = jObject.ToObject<WsOrder>();
                return pushMessage;
            }
            if (method == ResourceStrings.GetString(-1222491849))
            {
                pushMessage.Params[0] = (WsOrderState)Enum.ToObject(typeof(WsOrderState), Convert.ToInt32(pushMessage.Params[0] ?? ((object)0)));
                pushMessage.Params[1] = jObject.ToObject<WsOcoOrder>();
                return pushMessage;
            }
            throw new NotImplementedException();
        }

        /// <summary>
        /// Parses with the invariant culture and the Float style; when the parse gives no value,
        /// the result is 0.
        /// </summary>
        public static decimal StrToDecimal(this string strNum)
        {
            return strNum.ToDecimalInvariant(NumberStyles.Float).GetValueOrDefault();
        }

        /// <summary>
        /// The empty with-expression makes a shallow copy: fields are copied, but referenced
        /// objects stay shared.
        /// </summary>
        public static PositionRisk Clone(this PositionRisk risk) => risk with { };

        /// <summary>A portfolio of the spot account: its id has no mark of the collateral account.</summary>
        public static bool IsSpot(this OBVENO.DataFeedsCore.Portfolio portfolio)
        {
            // The check is an ordinal, case-sensitive substring test anywhere in the account ID.
            return !portfolio.AccountID.Contains(ResourceStrings.GetString(-1222490602));
        }
    }
}
