using System;

/// <summary>
/// A bar of an external data source, in prices rather than ticks: the chart converts it to its own
/// candle when the source's result arrives.
/// </summary>
internal sealed class ExternalCandle
{
	public DateTime Time { get; set; }

	public double Open { get; set; }

	public double High { get; set; }

	public double Low { get; set; }

	public double Close { get; set; }
}
