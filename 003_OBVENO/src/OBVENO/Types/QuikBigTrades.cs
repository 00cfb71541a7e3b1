/*
 * Carries a list of big trades together with one updated trade.
 */
using System.Collections.Generic;

namespace OBVENO.Types
{
    public class QuikBigTrades
    {
        public List<BigTrade> BigTrades;
        public BigTrade UpdatedBigTrade;
    }
}
