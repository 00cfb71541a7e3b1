using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace OBVENO.DataFeedsCore
{
    public static class Extensions
    {
        /// <summary>
        /// The securities that match the filter: by id, by code (whole, or its start with
        /// <paramref name="codeStartsWith"/>), by exchange and by type where the filter gives them.
        /// </summary>
        /// <param name="ignoreCase">Codes and exchanges compare without case.</param>
        /// <param name="codeStartsWith">A code matches when it starts with the filter's code.</param>
        /// <param name="checkType">The filter's type must match where it gives one.</param>
        public static IEnumerable<Security> Filter(this IEnumerable<Security> securities, SecurityFilter filter, bool ignoreCase, bool codeStartsWith, bool checkType)
        {
            if (filter == null)
                return securities;

            var comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;

            return securities.Where(security =>
            {
                if (!string.IsNullOrEmpty(filter.Id) && !string.Equals(security.SecurityId, filter.Id, comparison) && !string.Equals(security.Id.ToString(CultureInfo.InvariantCulture), filter.Id, comparison))
                    return false;

                if (!string.IsNullOrEmpty(filter.Code))
                {
                    var code = security.Code ?? string.Empty;
                    var match = codeStartsWith
                        ? code.StartsWith(filter.Code, comparison)
                        : string.Equals(code, filter.Code, comparison);

                    if (!match)
                        return false;
                }

                if (!string.IsNullOrEmpty(filter.Exchange) && !string.Equals(security.Exchange, filter.Exchange, comparison))
                    return false;

                if (checkType && filter.Type.HasValue && security.Type != filter.Type.Value)
                    return false;

                return true;
            });
        }
    
        private static readonly Regex FuturesCode = new Regex("^(.+?)([FGHJKMNQUVXZ])(\\d{1,2})$", RegexOptions.Compiled);

        /// <summary>Stop and stop-limit orders.</summary>
        public static bool IsStopOrder(this Order order)
        {
            return order.Type == OrderTypes.Stop || order.Type == OrderTypes.StopLimit;
        }

        /// <summary>The single kinds of market data the value combines.</summary>
        public static IEnumerable<SubscriptionType> GetFlags(this SubscriptionType types)
        {
            // Each value once: the other names of a kind share its value.
            foreach (var type in Enum.GetValues(typeof(SubscriptionType)).Cast<SubscriptionType>().Distinct())
            {
                var value = (int)type;

                // Single bits only.
                if (value == 0 || (value & (value - 1)) != 0)
                    continue;

                if ((types & type) == type)
                    yield return type;
            }
        }

        /// <summary>Whether the security trades on the FORTS derivatives market.</summary>
        public static bool IsForts(this Security security)
        {
            return string.Equals(security?.Exchange, "FORTS", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Splits a futures code into its root, month letter and year digits ("ESZ4" gives "ES",
        /// "Z", "4"); a code of another form gives the code and two nulls.
        /// </summary>
        public static (string root, string month, string year) ToSecurityCodeInfo(this string code)
        {
            var match = code == null ? null : FuturesCode.Match(code);
            if (match == null || !match.Success)
                return (code, null, null);

            return (match.Groups[1].Value, match.Groups[2].Value, match.Groups[3].Value);
        }

        /// <summary>Number of digits after the decimal point of the value, trailing zeros aside.</summary>
        public static int GetDecimalDigits(this decimal value)
        {
            var normalized = value / 1.000000000000000000000000000000000m;
            return (decimal.GetBits(normalized)[3] >> 16) & 0xFF;
        }

        /// <summary>An amount in the security's quote currency.</summary>
        public static Money ToQuoteMoney(this Security security, decimal value)
        {
            return new Money(security.QuoteCurrency, value, security.QuoteCurrencyPrecision?.GetDecimalDigits());
        }

        /// <summary>Format string showing a number with the given number of decimals.</summary>
        public static string ToDisplayFormat(this int precision)
        {
            return precision <= 0 ? "0" : "0." + new string('0', precision);
        }
    }
}
