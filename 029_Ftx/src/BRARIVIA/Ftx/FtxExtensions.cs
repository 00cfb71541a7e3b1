// ReSharper disable once CheckNamespace

namespace BRARIVIA.Ftx
{
	public static class FtxExtensions
	{
		/// <summary>
		/// Divides the notional value by leverage; for example, price 100, volume 2 and leverage 4
		/// give 50, while zero leverage throws DivideByZeroException.
		/// </summary>
		public static decimal InitialMargin(decimal price, decimal volume, decimal leverage) => volume * price / leverage;
	}
}
