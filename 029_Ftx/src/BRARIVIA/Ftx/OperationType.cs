/*
 * Classifies operations into three groups: BtcEth, OtherMarkets and Misc.
 */
namespace BRARIVIA.Ftx;

public enum OperationType
{
    BtcEth,
    OtherMarkets,
    Misc
}
