/*
 * Carries the two user-settable flags of a conditional market order, reduce-only and retry, both
 * false until set. Their Display attributes look up each label and description by key in the
 * Strings resource type.
 */
using BRARIVIA.Localization;
using System.ComponentModel.DataAnnotations;

namespace BRARIVIA.Ftx.Common {
  public class FtxConditionalMarketOrderFlags {
    private bool reduceOnly;
    private bool retry;

    [Display(ResourceType = typeof (Strings), Name = "ReduceOnly", Description = "ReduceOnlyDescription")]
    public bool ReduceOnly {
      get {
        return this.reduceOnly;
      }
      set {
        this.reduceOnly = value;
      }
    }

    [Display(ResourceType = typeof (Strings), Name = "Retry", Description = "RetryDesc")]
    public bool Retry {
      get {
        return this.retry;
      }
      set {
        this.retry = value;
      }
    }
  }
}
