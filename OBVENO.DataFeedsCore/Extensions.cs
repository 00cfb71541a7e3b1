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
        /// The configuration the program ships beside its entry assembly (<c>&lt;assembly&gt;.cfg</c>);
        /// a missing file throws <see cref="System.IO.FileNotFoundException"/>.
        /// </summary>
        public static byte[] ReadConfig(System.Reflection.Assembly assembly) =>
            System.IO.File.ReadAllBytes(System.IO.Path.ChangeExtension(assembly.Location, ".cfg"));

        /// <summary>
        /// The securities that match the filter: the security's exchange the filter's exchange, where it gives one
        /// (<paramref name="checkName"/>); its code the filter's code (<paramref name="checkLocalName"/>), else
        /// holding it; its ids the filter's id (<paramref name="checkIsin"/>); its type the filter's type, where it
        /// gives one. Case is ignored.
        /// </summary>
        public static IEnumerable<Security> Filter(this IEnumerable<Security> securities, SecurityFilter filter, bool checkName, bool checkLocalName, bool checkIsin)
        {
            if (filter == null)
                return securities;

            const StringComparison comparison = StringComparison.OrdinalIgnoreCase;

            return securities.Where(security =>
            {
                if (!string.IsNullOrEmpty(filter.Code)
                    && !(checkLocalName
                        ? string.Equals(security.Code, filter.Code, comparison)
                        : (security.Code ?? string.Empty).Contains(filter.Code, comparison)))
                    return false;

                if (!string.IsNullOrEmpty(filter.Id) && checkIsin
                    && !string.Equals(security.SecurityId, filter.Id, comparison)
                    && security.Id.ToString(CultureInfo.InvariantCulture) != filter.Id
                    && security.IsinId.ToString(CultureInfo.InvariantCulture) != filter.Id)
                    return false;

                if (checkName && !string.IsNullOrEmpty(filter.Exchange) && !string.Equals(security.Exchange, filter.Exchange, comparison))
                    return false;

                if (filter.Type.HasValue && security.Type != filter.Type.Value)
                    return false;

                return true;
            });
        }

        /// <summary>The securities of the filter's exchange, code, id and type.</summary>
        public static IEnumerable<Security> Filter(this IEnumerable<Security> securities, SecurityFilter filter)
            => Filter(securities, filter, true, true, true);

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

        /// <summary>Whether the exchange code names the FORTS derivatives market.</summary>
        public static bool IsFortsExchange(this string exchange)
        {
            return string.Equals(exchange, "FORTS", StringComparison.OrdinalIgnoreCase);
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

        /// <summary>Format string for editing a number with the given number of decimals.</summary>
        public static string ToEditFormat(this int precision)
        {
            return "F" + Math.Max(precision, 0);
        }
    
        /// <summary>
        /// An entity a connector queues for itself, of a kind it can tell without casting. Nested here, where a
        /// connector imports it with <c>using static OBVENO.DataFeedsCore.Extensions</c>: the platform's own
        /// <c>BRARIVIA.Core.Models.IEntity</c> stays the only one where both namespaces are imported.
        /// </summary>
        public interface IEntity
        {
            EntityType EntityType { get; }
        }

        /// <summary>The kinds of the core's entities; a connector casts its own kinds from numbers past them.</summary>
        public enum EntityType
        {
            Security,
            Portfolio,
            Position,
            MarketDepth,
            Trade,
            Order,
            MyTrade,
        }
}
}
