namespace ChartPanels;

internal sealed partial class CustomPopupCalculator
{
	private sealed partial class CustomCalculatorView
	{
		/// <summary>
		/// The view takes the edit's number of decimals, which its strategy checks.
		/// </summary>
		public CustomCalculatorView(CustomPopupCalculator calculator)
		{
			Precision = calculator.OwnerEdit?.Precision ?? Precision;
		}
	}

	private sealed partial class CustomCalculatorStrategy
	{
		public CustomCalculatorStrategy(CustomCalculatorView view) : base(view)
		{
		}
	}
}
