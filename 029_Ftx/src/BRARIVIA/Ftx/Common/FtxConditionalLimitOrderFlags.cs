/*
 * Carries one user-settable reduce-only flag for a conditional limit order, false until set; its
 * Display attribute looks up label and description by key in the Strings resources.
 */
using BRARIVIA.Localization;
using System.ComponentModel.DataAnnotations;

namespace BRARIVIA.Ftx.Common {
  public class FtxConditionalLimitOrderFlags {
    private bool reduceOnly;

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
