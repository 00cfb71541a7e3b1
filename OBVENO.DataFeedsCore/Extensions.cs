using System;
using System.Collections.Generic;
using System.Linq;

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
                if (!string.IsNullOrEmpty(filter.Id) && !string.Equals(security.SecurityId, filter.Id, comparison) && !string.Equals(security.Id, filter.Id, comparison))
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
    }
}
