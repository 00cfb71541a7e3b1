/*
 * Pairs a request id with its per-contract subscription results, and prints the id followed by the
 * results joined by commas.
 */
using OBVENO.DataFeedsCore;
using Utils.Common;

namespace BRARIVIA.Core.Models
{
    public class SubscriptionResult
    {
        public long RequestId { get; set; }

        public ContractSubscriptionResult[] Results { get; set; }

        public override string ToString()
        {
            return ($"{RequestId} {Results.Join(",")}");
        }
    }
}
