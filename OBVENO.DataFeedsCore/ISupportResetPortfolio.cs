using System;
using System.Threading.Tasks;

namespace OBVENO.DataFeedsCore
{
	/// <summary>
	/// A connector that can put a portfolio back to its starting state (a simulated account); the task ends when
	/// the reset is done.
	/// </summary>
	public interface ISupportResetPortfolio
	{
		Task ResetPortfolio(Portfolio portfolio);

		/// <summary>Raised with the portfolio once its reset is done.</summary>
		event Action<Portfolio> PortfolioReseted;
	}
}
