/*
 * A popup calculator whose view creates a custom strategy. That strategy ignores the decimal-point
 * button when the view's Precision is zero, and passes every other button to standard handling.
 */
namespace ChartPanels;

using DevExpress.Xpf.Editors;

internal sealed partial class CustomPopupCalculator : PopupCalcEditCalculator
{
	protected override CalculatorViewBase CreateView()
	{
		var view = new CustomCalculatorView(this);

		return view;
	}

	private sealed partial class CustomCalculatorView : CalculatorStandardView
	{
		protected override CalculatorStrategyBase CreateStrategy()
		{
			var strategy = new CustomCalculatorStrategy(this);

			return strategy;
		}
	}

	private sealed partial class CustomCalculatorStrategy : CalculatorStandardStrategy
	{
		public override void ProcessButtonClick(object button)
		{
			// With Precision 0 a press of the dot does nothing, so no fractional part can begin.
			if (Equals(button, CalculatorStandardView.ButtonType.Dot) && ((CalculatorViewBase)base.View).Precision == 0)
			{
				return;
			}

			base.ProcessButtonClick(button);
		}
	}
}
