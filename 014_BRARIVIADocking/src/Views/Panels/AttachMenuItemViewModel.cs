/*
 * Menu item view model wrapping an AttachMenuConfig: setting Model refreshes Title from the
 * config's TitleGetter, UpdateTitle reads it again on demand, and the command opens the panel view
 * model of the config's type, passing the click argument as text.
 */
using DevExpress.Mvvm;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Providers;
using System.Windows.Input;

namespace BRARIVIA.Docking.Views.Panels
{
    public class AttachMenuItemViewModel : ViewModelBase
    {
        public AttachMenuItemViewModel(AttachMenuConfig model)
        {
            Model = model;
        }

        public string Title
        {
            get => GetProperty(() => Title);
            set => SetProperty(() => Title, value);
        }

        public AttachMenuConfig Model
        {
            get => GetProperty(() => Model);
            set => SetProperty(() => Model, value, () => OnModelChanged(value)
                );
        }

        /// <summary>
        /// A null TitleGetter leaves Title null.
        /// </summary>
        private void OnModelChanged(AttachMenuConfig model) => Title = model.TitleGetter?.Invoke();

        public void UpdateTitle()
        {
            Title = Model.TitleGetter?.Invoke();
        }

        /// <summary>
        /// Each read of this property builds a new command instance.
        /// </summary>
        public ICommand Command => new DelegateCommand<object>(OnCommand);

        private void OnCommand(object args)
        {
            this.ShowPanelViewModel(Model.ViewModelType, null, args?.ToString());
        }
    }
}
