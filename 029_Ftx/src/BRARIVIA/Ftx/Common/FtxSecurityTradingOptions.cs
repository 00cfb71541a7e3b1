/*
 * Supplies the trading options a security offers through ISecurityTradingOptions: fixed
 * time-in-force values, last price as the only trigger price type, and one factory per order kind
 * that returns a new flags object with every flag false.
 */
using OBVENO.DataFeedsCore;

namespace BRARIVIA.Ftx.Common {
  public class FtxSecurityTradingOptions : ISecurityTradingOptions {
    /// <summary>
    /// The same for every security.
    /// </summary>
    public TimeInForce TimeInForce {
      get {
        // The bitwise OR combines two flag values, so both Day and IOC are offered.
        return TimeInForce.Day | TimeInForce.IOC;
      }
    }

    public TriggerPriceType TriggerPriceTypes {
      get {
        return TriggerPriceType.Last;
      }
    }

    public object CreateMarketOrderFlagsObject() {
      return new FtxMarketOrderFlags();
    }

    public object CreateLimitOrderFlagsObject() {
      return new FtxLimitOrderFlags();
    }

    public object CreateConditionalMarketOrderFlagsObject() {
      return new FtxConditionalMarketOrderFlags();
    }

    public object CreateConditionalLimitOrderFlagsObject() {
      return new FtxConditionalLimitOrderFlags();
    }
  }
}
