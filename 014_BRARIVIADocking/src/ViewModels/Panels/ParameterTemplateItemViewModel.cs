/*
 * Holds one template entry's display name and whether it is marked as the default, raising change
 * notifications through SetValue so bound views update.
 */
using DevExpress.Mvvm;

namespace BRARIVIA.Docking.ViewModels.Panels
{
    public class ParameterTemplateItemViewModel : ViewModelBase
    {
        private string name;
        private bool isDefault;

        public string Name
        {
            get => name;
            set => SetValue(ref name, value);
        }

        public bool IsDefault
        {
            get => isDefault;
            set => SetValue(ref isDefault, value);
        }
    }
}
