using OBVENO.DataFeedsCore;

namespace BRARIVIA.Ftx.Common {
  public class FtxSecurityTradingOptions : ISecurityTradingOptions {
    /// <summary>
    /// Returns fixed numeric casts of the platform enums, the same for every security.
    /// </summary>
    public TimeInForce TimeInForce {
      get {
        return (TimeInForce) 5;
      }
    }

    public TriggerPriceType TriggerPriceTypes {
      get {
        return (TriggerPriceType) 1;
      }
    }

    /// <summary>
    /// Each call returns a new flags object with every flag false, so settings are never shared
    /// between orders.
    /// </summary>
    public object CreateMarketOrderFlagsObject() {
      return (object) new FtxMarketOrderFlags();
    }

    public object CreateLimitOrderFlagsObject() {
      return (object) new FtxLimitOrderFlags();
    }

    public object CreateConditionalMarketOrderFlagsObject() {
      return (object) new FtxConditionalMarketOrderFlags();
    }

    public object CreateConditionalLimitOrderFlagsObject() {
      return (object) new FtxConditionalLimitOrderFlags();
    }
  }
}
