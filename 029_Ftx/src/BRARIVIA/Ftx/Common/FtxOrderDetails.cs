/*
 * Holds the initial margin of an order as a Money value, shown under the label the Strings
 * resources hold for InitialMarginColumn.
 */
using OBVENO.DataFeedsCore;
using BRARIVIA.Localization;
using System.ComponentModel.DataAnnotations;

namespace BRARIVIA.Ftx.Common {
  public class FtxOrderDetails {
    private Money initialMargin;

    [Display(ResourceType = typeof (Strings), Name = "InitialMarginColumn")]
    public Money InitialMargin {
      get {
        return this.initialMargin;
      }
      set {
        this.initialMargin = value;
      }
    }
  }
}
