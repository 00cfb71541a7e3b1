namespace BRARIVIA.Platform.Settings.Charting
{
	/// <summary>
	/// Names the template type that chart settings and chart templates carry in TemplateType.
	/// </summary>
	public static class TradingChartTemplate
	{
		public const string ChartTypeName = "Chart";
	}
}
