/*
 * Presents the parameter templates kept in a settings group and connects them to a parameter panel
 * wrapper and to a provider that records, per storeName, which template name is the default. The
 * protected overrides are hooks for the base list: they supply the panel's current parameter, push
 * an applied template's value back into the panel, and keep the provider's default record in step
 * with the items' IsDefault flags. Two commands mark the selected item as default or, after a
 * yes/no prompt, reset the panel to a freshly created default parameter.
 */
using DevExpress.Mvvm;
using System;
using System.Linq;
using System.Windows;
using Utils.Common.Logging;
using Utils.Common.Settings;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Localization;
using System.Windows.Input;


namespace BRARIVIA.Docking.ViewModels.Panels
{
    public class ParameterTemplatesListViewModel : ParameterTemplatesListViewModelBase<ParameterTemplateSettings>
    {
        private readonly IParameterPanelWrapper wrapper;
        private readonly IDefaultParameterTemplateProvider provider;
        private readonly string storeName;
        private readonly ICommand setDefaultCommand;
        private readonly ICommand loadDefaultCommand;

        public ParameterTemplatesListViewModel(
            IParameterPanelWrapper wrapper,
            SettingsGroup settingsGroup,
            IDefaultParameterTemplateProvider provider,
            string storeName) : base(settingsGroup)
        {
            if (wrapper == null)
                throw new ArgumentNullException(nameof(wrapper));
            if (provider == null)
                throw new ArgumentNullException(nameof(provider));
            if (storeName == null)
                throw new ArgumentNullException(nameof(storeName));

            this.wrapper = wrapper;
            this.provider = provider;
            this.storeName = storeName;

            setDefaultCommand = new DelegateCommand(ExecuteSetDefault, CanExecuteSetDefault);            
            loadDefaultCommand = new DelegateCommand(ExecuteLoadDefault); 
        }

        /// <summary>
        /// The provider is queried for each created item, so the flag mirrors the stored default at
        /// that moment; with "Night" stored, an item named "Night" gets true and all others false.
        /// </summary>
        protected override ParameterTemplateItemViewModel CreateItem(string name)
        {
            var defaultName = provider.GetDefaultName(storeName);
            var item = base.CreateItem(name);
            item.IsDefault = defaultName == item.Name;
            return item;
        }

        protected override object GetParameter() => wrapper.GetParameter(ParameterTargets.Template);

        protected override void OnApplyTemplate(ParameterTemplateSettings template) => 
            wrapper.ChangeParameter(ParameterSource.Template, template.Value);

        /// <summary>
        /// Only removing the default entry clears the provider's record; deleting any other item
        /// leaves it unchanged.
        /// </summary>
        protected override void OnDeleted(ParameterTemplateItemViewModel item)
        {
            if (item.IsDefault) provider.Delete(storeName);
        }

        /// <summary>
        /// The provider is rewritten with the item's new name so the stored default follows the
        /// rename; renaming a non-default item needs no provider change.
        /// </summary>
        protected override void OnRenamed(string oldName, ParameterTemplateItemViewModel item)
        {
            if (item.IsDefault) provider.SetDefault(storeName, item.Name);
        }

        public ICommand SetDefaultCommand => setDefaultCommand;
        public ICommand LoadDefaultCommand => loadDefaultCommand;

        /// <summary>
        /// ExecuteSetDefault reads SelectedItem.Name, so it depends on this check to avoid a null
        /// selection.
        /// </summary>
        private bool CanExecuteSetDefault() => SelectedItem != null;

        private void ExecuteSetDefault()
        {
            try
            {
                var item = SelectedItem;
                // The provider is updated before the flags, so if it throws the flags stay as they
                // were and the error is only logged.
                provider.SetDefault(storeName, item.Name);
                // Every current flag is cleared before the selected item is set, leaving exactly
                // one item shown as default.
                foreach (var i in ItemsSource.Where(c => c.IsDefault))
                    i.IsDefault = false;
                item.IsDefault = true;
            }
            catch (Exception e)
            {
                this.LogError(e);
            }
        }

        private void ExecuteLoadDefault()
        {
            try
            {
                // The reset is confirmed through the view's IDialogService; any answer other than
                // Yes, such as No, returns without changes.
                var result = this
                    .GetService<IDialogService>()
                    .ShowMessageBox(this, c => c
                        .Message(Strings.LoadDefaultPanelParamtersMessage)
                        .Caption(DisplayTitle)
                        .Buttons(MessageBoxButton.YesNo)
                        .Icon(MessageBoxImage.Question))
                    .GetMessageBoxResult();

                if (result != MessageBoxResult.Yes)
                    return;
                // The panel receives a new default parameter built by the wrapper, not the
                // template the provider marks as default.
                wrapper.ChangeParameter(ParameterSource.Template, wrapper.CreateDefaultParameter());
            }
            catch (Exception e)
            {
                this.LogError(e);
            }
        }
    }
}
