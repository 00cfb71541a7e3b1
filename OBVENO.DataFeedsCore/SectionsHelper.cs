using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace OBVENO.DataFeedsCore
{
    /// <summary>
    /// The leverage values a position's leverage is set in (<see cref="RiskInfo.LeverageSections"/>).
    /// </summary>
    public static class SectionsHelper
    {
        /// <summary>
        /// The exchange's own sections where it gives them, else from <paramref name="min"/> up to
        /// <paramref name="max"/> (left out) by <paramref name="step"/>, as the platform's leverage view steps.
        /// </summary>
        public static decimal[] GetSections(decimal min, decimal max, decimal step = 1m, IEnumerable<string> sections = null)
        {
            if (sections != null)
                return sections.Select(s => decimal.Parse(s, CultureInfo.InvariantCulture)).ToArray();

            var result = new List<decimal>();
            for (var value = min; value < max; value += step)
                result.Add(value);

            return result.ToArray();
        }
    }
}
