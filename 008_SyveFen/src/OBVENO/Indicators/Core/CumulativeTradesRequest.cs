using System;

namespace OBVENO.Indicators
{
    /// <summary>
    /// An indicator's request for the big (cumulative) trades of one day, or between two times
    /// within a volume range; the answer comes back with this request, found again by its id.
    /// </summary>
    public class CumulativeTradesRequest
    {
        public int RequestId { get; set; }

        /// <summary>
        /// Asks for all the trades of the trading session BeginTime falls in, instead of the range.
        /// </summary>
        public bool GetDataForParticularDate { get; set; }

        public DateTime BeginTime { get; set; }

        public DateTime EndTime { get; set; }

        public decimal MinVolume { get; set; }

        public decimal MaxVolume { get; set; }
    }
}
