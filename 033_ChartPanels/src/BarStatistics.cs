/*
 * Holds the measured span between two chart bars (bar count, tick range, volume, notional and
 * duration) and turns it into a multi-line tooltip. Bars and Ticks are absolute differences of the
 * start and end fields the caller sets, so their order doesn't matter. Price format, step and tick
 * cost come from the chart parameters.
 */
using SyveFen.Chartingg;

public sealed class BarStatistics {

  readonly ChartParameters chartParameters;
  public decimal Volume;
  public int StartBar;
  public int StartTicks;
  public bool IsComplete;
  public int EndBar;
  public int EndTicks;
  public TimeSpan Duration;
  public decimal Notional;

  public BarStatistics(ChartParameters chartParameters) {
    if (chartParameters is null) {
      throw new ArgumentNullException(nameof(chartParameters));
    }
    this.chartParameters = chartParameters;
  }

  public int Bars => Math.Abs(this.StartBar - this.EndBar);

  public int Ticks => Math.Abs(this.StartTicks - this.EndTicks);

  public string ToolTip {
    get {
      string change = string.Empty;
      if (this.StartTicks != 0) {
        // Signed change relative to the start. For example, StartTicks 200 and EndTicks 210 give
        // 100 * 10 / 200 = 5%. It is skipped when StartTicks is zero, which would divide by zero.
        double percent = 100d * (this.EndTicks - this.StartTicks) / this.StartTicks;
        change = string.Format(" ({0}%)", Math.Round(percent, 3));
      }
      return string.Format("Bars: {0}{1}Range: {2} ({5} ticks{6}){1}Volume: {3}{1}Notional: {4}{1}Duration: {7}{1}Tick cost: {8}",
        this.Bars,
        Environment.NewLine,
        string.Format(this.chartParameters.PriceFormat, this.Ticks * this.chartParameters.Step),
        this.Volume,
        this.Notional,
        this.Ticks,
        change,
        this.Duration,
        this.Ticks * this.chartParameters.Instrument.TickCost);
    }
  }
}
