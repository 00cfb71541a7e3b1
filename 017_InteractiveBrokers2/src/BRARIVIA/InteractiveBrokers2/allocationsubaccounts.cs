/*
 * Maps portfolios to allocation ratios and adds each entry under a lock on the dictionary itself.
 */
using OBVENO.DataFeedsCore;
using System.Collections.Generic;

namespace BRARIVIA.InteractiveBrokers2
{
    public class AllocationSubAccounts
    {
        public Dictionary<Portfolio, double> Subaccounts = new Dictionary<Portfolio, double>();

        public void AddPortfolio(Portfolio portfolio, double ratio)
        {
            lock(Subaccounts)
            {
                // Adding a portfolio that is already present makes Add throw.
                Subaccounts.Add(portfolio, ratio);
            }
        }
    }
}
