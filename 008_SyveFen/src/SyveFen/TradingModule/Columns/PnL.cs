/*
 * Shows on each price row the profit or loss the current position would have at that price, either
 * as a price difference or as money, chosen by PnlType. Draw reads the position, tick size and
 * tick cost from Dombox and leaves only the background when there is no position or the row is at
 * the average price.
 */
namespace SyveFen.TradingModule.Columns;

using System.ComponentModel.DataAnnotations;
using OBVENO.DataFeedsCore;
using BRARIVIA.Localization;
using BRARIVIA.Rendering.Context;
using Color = System.Drawing.Color;
using Rectangle = System.Drawing.Rectangle;

public class PnL : BaseColumn
{
    /// <summary>
    /// Selects whether Draw shows the raw price difference or its money value.
    /// </summary>
    public enum PnlTypes
    {
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Price))]
        Price,
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Money))]
        Money
    }

    private PnlTypes _pnlType;

    public PnL()
    {
        Header = Strings.PnL;
    }


    
    public PnlTypes PnlType
    {
        get => _pnlType;
        set
        {
            _pnlType = value;
            OnPropertyChanged(nameof(PnlType));
        }
    }

    public override void Draw(RenderContext g, decimal price, int x, int y, int width)
    {
        // One pixel is trimmed from width and height, as in the other columns.
        var rect = new Rectangle(x, y, width - 1, Dombox.ActualRowHeight - 1);

        var brush = ColumnBrush;
        g.FillRectangle(brush, rect);

        // Without an open position only the background is drawn.
        if (Dombox.CurrentPosition.Volume != 0)
        {
            // The row at the average price stays blank instead of showing zero.
            if (price != Dombox.CurrentPosition.AveragePrice)
            {
                // The factor makes gains positive: for a long position the value is row price
                // minus average, for a short one average minus row price; e.g. at an average of
                // 100, the 102 row shows 2 when long and -2 when short.
                var val1 = (Dombox.CurrentPosition.Volume > 0 ? -1m : 1) *
                           (Dombox.CurrentPosition.AveragePrice - price);

                if (PnlType == PnlTypes.Price)
                {
                    g.DrawString($"{val1}", RenderFont, TextBrush, rect, ColorHelper.StringCenterFormat);
                }
                else
                {
                    // Money converts points to ticks, then to cost per tick, scaled by absolute
                    // volume; e.g. 2 points at tick 0.25 and tick cost 12.5 with volume 3 gives 8
                    // × 12.5 × 3 = 300. The sign comes from the price difference alone.
                    var val2 = val1 / Dombox.TickSize * Dombox.TickCost * System.Math.Abs(Dombox.CurrentPosition.Volume);
                    g.DrawString($"{val2}", RenderFont, TextBrush, rect, ColorHelper.StringCenterFormat);
                }
            }
        }
    }

    /// <summary>
    /// The display name is the same as the header set in the constructor.
    /// </summary>
    public override string ToString() => Strings.PnL;

    
}
