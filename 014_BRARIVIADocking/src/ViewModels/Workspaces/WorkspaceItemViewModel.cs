/*
 * Bindable workspace entry holding a name and a current flag, stored and change-notified through
 * DevExpress GetProperty/SetProperty.
 */
using DevExpress.Mvvm;

namespace BRARIVIA.Docking.ViewModels.Workspaces
{
    public class WorkspaceItemViewModel : ViewModelBase
    {
        public bool IsCurrent { get => GetProperty(() => IsCurrent); set => SetProperty(() => IsCurrent, value); }

        public string Name { get => GetProperty(() => Name); set => SetProperty(() => Name, value); }
    }
}
