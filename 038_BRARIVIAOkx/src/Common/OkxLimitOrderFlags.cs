/*
 * Holds the two options a plain limit order can carry, reduce-only and post-only. The Display
 * attributes take each option's label and description from the localized Strings resources by
 * name.
 */
using System.ComponentModel.DataAnnotations;
using BRARIVIA.Localization;

namespace BRARIVIA.Okx.Common;

public class OkxLimitOrderFlags
{
    private bool reduceOnly;
    private bool postOnly;
    
    [Display(ResourceType = typeof(Strings), Name = nameof (Strings.ReduceOnly), Description = nameof (Strings.ReduceOnlyDescription))]
    public bool ReduceOnly
    {
      get
      {
        return this.reduceOnly;
      }
      set
      {
        this.reduceOnly = value;
      }
    }

    [Display(ResourceType = typeof (Strings), Name = nameof (Strings.PostOnly), Description = nameof (Strings.PostOnlyDescription))]
    public bool PostOnly
    {
      get
      {
        return this.postOnly;
      }
      set
      {
        this.postOnly = value;
      }
    }

    /// <summary>
    /// Produces, for example, "ReduceOnly = True, PostOnly = False".
    /// </summary>
    public override string ToString()
    {
      return $"ReduceOnly = {ReduceOnly}, PostOnly = {PostOnly}";
    }
}
