/*
 * Holds the reduce-only option used for market and conditional orders, labelled from the localized
 * Strings resources; ToString gives, for example, "ReduceOnly = False".
 */
using System.ComponentModel.DataAnnotations;
using BRARIVIA.Localization;

namespace BRARIVIA.Okx.Common;

public class OkxOrderFlags
{
    private bool reduceOnly;
    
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

    public override string ToString()
    {
      return $"ReduceOnly = {ReduceOnly}";
    }
}
