/*
 * Two-state visibility, Visible = 0 and Hidden = 1, labelled through Strings resource keys.
 */
using System.ComponentModel.DataAnnotations;
using BRARIVIA.Localization;

namespace BRARIVIA.Controls.Designer
{
    public enum ElementVisibility
    {
        [Display(Name = "Visible", ResourceType = typeof(Strings))]
        Visible,
        [Display(Name = "Hidden", ResourceType = typeof(Strings))]
        Hidden
    }
}
