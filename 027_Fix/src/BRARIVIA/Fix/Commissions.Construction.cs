using System.Globalization;
using OBVENO.DataFeedsCore;

namespace BRARIVIA.Fix
{
    public partial class TPlusLimitField
    {
        public TPlusLimitField(TPlusLimits value) : base(Id, (int) value) { }
    }

    /// <summary>A time to the tick: its Ticks written as a long.</summary>
    public partial class LongDateTimeField
    {
        public LongDateTimeField(DateTime time) : base(Id, time.Ticks.ToString(CultureInfo.InvariantCulture)) { }
    }

    public partial class OpenInterestField
    {
        public OpenInterestField(decimal value) : base(Id, value) { }
    }
}
