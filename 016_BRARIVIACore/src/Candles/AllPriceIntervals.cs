namespace BRARIVIA.Core.Candles
{
	/// <summary>
	/// Values are explicit and start at 1, so zero is not a defined interval.
	/// </summary>
	public enum AllPriceIntervals
	{
		Contract = 1,
		CurrentMonth = 2,
		CurrentWeek = 3,
		CurrentDay = 4,
		LastDay = 5,
		LastWeek = 6,
		LastMonth = 7,
		Custom = 8,
		OneMonth = 9,
		PriceIntervalWithIndicatorData = 10,
		OneMinute = 11,
		Less1Min = 12,
		// The name the chart's interval labels (ChartExtensions.ToIntervalLabel) give the contract interval.
		ContractValue = Contract,
		// The name the all-prices panel gives the whole-contract interval.
		All = Contract,
		// Live prices only: the all-prices panel requests no history for it.
		Realtime = 13,
	}
}
