/*
 * Plain data record for an order template. It holds the instrument, quantity, direction and a size
 * multiplier that defaults to 1.
 */
using OBVENO.DataFeedsCore;
using Utils.Common.Localization;

public sealed class OrderTemplate
{
    public InstrumentFeed Instrument;

    public int Quantity;

    public OrderDirections Direction;

    public string FallbackName = string.Empty;

    public double Multiplier = 1d;

    /// <summary>
    /// FallbackName is used when Instrument is null.
    /// </summary>
    public override string ToString()
    {
        return string.Format(DefaultResources.TemplateInfoTradePanelOrders, Direction,
            Quantity, Instrument != null ? Instrument.Name : FallbackName);
    }
}
