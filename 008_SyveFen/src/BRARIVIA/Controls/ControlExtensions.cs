/*
 * Picks an instrument's scale: its default, or a tenth of it for intraday, never below one.
 */
namespace BRARIVIA.Controls;

public static class ControlExtensions
{
  public static int GetAutoScale(this SyveFen.IInstrument instrument, bool isIntraday)
  {
    // A null instrument uses scale 1.
    var defaultScale = instrument != null ? instrument.DefaultScale : 1;

    if (!isIntraday)
      return defaultScale;

    // Integer division: default 25 gives 2; default 5 gives 0, raised to 1.
    return Math.Max(1, defaultScale / 10);
  }
}
