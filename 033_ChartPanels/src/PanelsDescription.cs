/// <summary>
/// The panel choices a chart's indicator and strategy dialogs offer beside the existing panels: a
/// new panel of the chart, or a new one on a pane of its own (the ids the indicators dialog uses).
/// </summary>
internal static class PanelsDescription
{
	public static readonly string Strategies = EmbeddedStringLoader.Lookup(1805348428);

	public static readonly string StrategiesChart = EmbeddedStringLoader.Lookup(1805347145);
}
