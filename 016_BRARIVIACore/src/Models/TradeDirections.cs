/*
 * Side of a trade; Between is 0, the default value.
 */
namespace BRARIVIA.Core.Models;

public enum TradeDirections
{
    Between,
    Buy,
    Sell
}
