/*
 * Four-value choice, numbered 0 to 3: Money, Percent, Ticks, None.
 */
namespace SyveFen.TradingModule.Columns;

public enum PnlType
{
    Money,
    Percent,
    Ticks,
    None
}
