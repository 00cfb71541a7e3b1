/*
 * Carries one subscription request: its id, instrument type, subscription kind and contract
 * filters, printed on one line with the filters joined by commas.
 */
using System;
using OBVENO.DataFeedsCore;
using Utils.Common;

namespace BRARIVIA.Core.Models
{
    public class SubscriptionFilter
    {
        public long RequestId { get; set; }

        public InstrumentTypes Type { get; set; }

        public SubscriptionTypes Subscription { get; set; }

        public ContractFilter[] Filters { get; set; }

        public override string ToString()
        {
            return ($"{RequestId} {Type} {Subscription} {Filters.Join(",")}");
        }
    }
}
