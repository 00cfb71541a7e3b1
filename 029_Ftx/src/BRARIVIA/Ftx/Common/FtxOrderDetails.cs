using OBVENO.DataFeedsCore;
using BRARIVIA.Localization;
using System.ComponentModel.DataAnnotations;

namespace BRARIVIA.Ftx.Common {
  /// <summary>
  /// Extra order details shown to the user; holds the initial margin.
  /// </summary>
  public class FtxOrderDetails {
    private Money ft;

    /// <summary>
    /// Shown under the InitialMarginColumn resource name.
    /// </summary>
    [Display(ResourceType = typeof (Strings), Name = "InitialMarginColumn")]
    public Money InitialMargin {
      get {
        return this.ft;
      }
      set {
        this.ft = value;
      }
    }
  }
}
