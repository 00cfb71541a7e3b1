/*
 * Turns a byte array and an InstrumentFeed into ChartTemplateSettings with a single Deserialize
 * call.
 */
using BRARIVIA.Platform.Settings.Charting;

internal interface IChartTemplateReader
{
	ChartTemplateSettings Deserialize(byte[] p0, InstrumentFeed p1);
}
