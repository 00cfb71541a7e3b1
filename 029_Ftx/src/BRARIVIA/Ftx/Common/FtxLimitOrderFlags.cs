/*
 * Carries the two user-settable flags of a plain limit order, post-only and reduce-only, both
 * false until set. Their Display attributes look up each label and description by key in the
 * Strings resource type.
 */
using BRARIVIA.Localization;
using System.ComponentModel.DataAnnotations;

namespace BRARIVIA.Ftx.Common {
  public class FtxLimitOrderFlags {
    private bool postOnly;
    private bool reduceOnly;

    [Display(ResourceType = typeof (Strings), Name = "PostOnly", Description = "PostOnlyDescription")]
    public bool PostOnly {
      get {
        return this.postOnly;
      }
      set {
        this.postOnly = value;
      }
    }

    [Display(ResourceType = typeof (Strings), Name = "ReduceOnly", Description = "ReduceOnlyDescription")]
    public bool ReduceOnly {
      get {
        return this.reduceOnly;
      }
      set {
        this.reduceOnly = value;
      }
    }
  }
}
