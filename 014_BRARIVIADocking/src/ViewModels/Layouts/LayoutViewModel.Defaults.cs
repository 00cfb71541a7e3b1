using BRARIVIA.Localization;

namespace BRARIVIA.Docking.ViewModels.Layouts
{
    public partial class LayoutViewModel
    {
        /// <summary>
        /// The name a layout gets when none is given.
        /// </summary>
        public static string DefaultLayoutName => Strings.DefaultLayoutName;

        public LayoutViewModel()
        {
        }
    }
}
