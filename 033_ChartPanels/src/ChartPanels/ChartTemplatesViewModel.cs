/*
 * Manages the chart templates of one chart panel. It loads a named template from the settings
 * group through a dialog helper and applies a template by passing its ChartSettings to the panel.
 * It also keeps one default template in the default-template provider under a fixed looked-up key.
 * Item creation, deletion, renaming and SetDefault keep each item's IsDefault flag in step with
 * that provider entry. LoadDefault asks for confirmation first, then builds the parent panel's
 * default parameter and applies whatever ChartSettings it holds.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.Charting;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace ChartPanels
{
    internal sealed class ChartTemplatesViewModel : ChartTemplateEditorBase
    {
        private readonly ChartPanelViewModel2 chartPanel;

        private readonly Utils.Common.Settings.SettingsGroup settingsGroup;

        private readonly BRARIVIA.Docking.Providers.IDefaultParameterTemplateProvider defaultTemplateProvider;

        internal ChartTemplatesViewModel(ChartPanelViewModel2 panel, Utils.Common.Settings.SettingsGroup settings, FavoriteChartTemplatesViewModel favorites, BRARIVIA.Docking.Providers.IDefaultParameterTemplateProvider templateProvider, IChartTemplateReader templateReader)
            : base(panel, settings, favorites, favorites.Templates, templateReader)
        {
            // The (object) casts compare by reference, so an overloaded == operator cannot affect
            // the check. The settings argument is not checked here.
            if ((object)panel == null)
            {
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805373820));
            }
            if ((object)templateProvider == null)
            {
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805373771));
            }
            chartPanel = panel;
            settingsGroup = settings;
            defaultTemplateProvider = templateProvider;
        }

        public override string ToString()
        {
            return Strings.Templates;
        }

        /// <summary>
        /// A null result from LoadChartSettings means nothing was loaded, so this reports false
        /// with a null template. Otherwise the loaded settings are wrapped as the Template of a new
        /// ChartTemplateSettings.
        /// </summary>
        protected override bool TryLoadTemplate(string name, out ChartTemplateSettings template)
        {
            IDialogService service = this.GetService<IDialogService>();
            ChartSettings chartSettings = DialogExtensions2.LoadChartSettings(settingsGroup, name, service, this, false);
            if (chartSettings == null)
            {
                template = null;
                return false;
            }
            template = new ChartTemplateSettings
            {
                Template = chartSettings
            };
            return true;
        }

        protected override void ApplyTemplate(ChartSettings settings)
        {
            chartPanel.ApplyChartTemplate(settings);
        }

        /// <summary>
        /// The parameter handed to the base class is whatever the panel's FilterDrawingObjects
        /// returns, not the full chart settings.
        /// </summary>
        protected override object GetParameter()
        {
            return chartPanel.FilterDrawingObjects();
        }

        /// <summary>
        /// Same localized text as ToString. LoadDefault also uses it as the message box caption.
        /// </summary>
        protected override string GetTemplateKey()
        {
            return Strings.Templates;
        }

        /// <summary>
        /// The provider is queried on every item creation, and the names are compared
        /// case-sensitively with ==. For example, if the stored default is "Dark", an item "Dark"
        /// gets IsDefault true and an item "dark" gets false.
        /// </summary>
        protected override ParameterTemplateItemViewModel CreateItem(string name)
        {
            string defaultName = defaultTemplateProvider.GetDefaultName(EmbeddedStringLoader.Lookup(1805348428));
            ParameterTemplateItemViewModel parameterTemplateItemViewModel = base.CreateItem(name);
            parameterTemplateItemViewModel.IsDefault = parameterTemplateItemViewModel.Name == defaultName;
            return parameterTemplateItemViewModel;
        }

        /// <summary>
        /// Removing the item that is flagged default also deletes the provider's entry, so no
        /// default name is left pointing at the removed template.
        /// </summary>
        protected override void OnDeleted(ParameterTemplateItemViewModel item)
        {
            base.OnDeleted(item);
            if (item.IsDefault)
            {
                defaultTemplateProvider.Delete(EmbeddedStringLoader.Lookup(1805348428));
            }
        }

        /// <summary>
        /// Only the default item updates the provider. It passes item.Name rather than oldName, so
        /// the stored default follows the item's current name.
        /// </summary>
        protected override void OnRenamed(string oldName, ParameterTemplateItemViewModel item)
        {
            base.OnRenamed(oldName, item);
            if (item.IsDefault)
            {
                defaultTemplateProvider.SetDefault(EmbeddedStringLoader.Lookup(1805348428), item.Name);
            }
        }

        /// <summary>
        /// Each read builds a new DelegateCommand. Passing null for useCommandManager leaves that
        /// choice to DelegateCommand's own default.
        /// </summary>
        public ICommand SetDefaultCommand
        {
            get
            {
                bool? useCommandManager = null;
                return new DelegateCommand(SetDefault, CanSetDefault, useCommandManager);
            }
        }

        private bool CanSetDefault()
        {
            return base.SelectedItem != null;
        }

        /// <summary>
        /// The provider is written first, so if it throws, no IsDefault flags change and the error
        /// is only logged. Clearing every flagged item before setting the selected one leaves
        /// exactly one item marked default.
        /// </summary>
        private void SetDefault()
        {
            try
            {
                ParameterTemplateItemViewModel selectedItem = base.SelectedItem;
                defaultTemplateProvider.SetDefault(EmbeddedStringLoader.Lookup(1805348428), selectedItem.Name);
                foreach (ParameterTemplateItemViewModel item in base.ItemsSource.Where(item => item.IsDefault))
                {
                    item.IsDefault = false;
                }
                selectedItem.IsDefault = true;
            }
            catch (Exception ex)
            {
                Utils.Common.Logging.LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805373782), ex, true);
            }
        }

        public ICommand LoadDefaultCommand
        {
            get
            {
                return new DelegateCommand(LoadDefault);
            }
        }

        /// <summary>
        /// Any answer other than Yes returns without changes. The default parameter can arrive in
        /// three shapes, and each is unwrapped to ChartSettings.
        /// </summary>
        private void LoadDefault()
        {
            try
            {
                if (BRARIVIA.Docking.Extensions.ViewExtension.GetMessageBoxResult(BRARIVIA.Docking.Extensions.CommonDialogsExtensions.ShowMessageBox(this.GetService<IDialogService>(), this, delegate (ICustomMessageBoxConfig config)
                {
                    config.Message(Strings.LoadDefaultPanelParamtersMessage).Caption(GetTemplateKey()).Buttons(MessageBoxButton.YesNo).Icon(MessageBoxImage.Question);
                }), MessageBoxResult.None) != MessageBoxResult.Yes)
                {
                    return;
                }
                // The default comes from the ParameterWrapper of the panel's parent view model,
                // not from the saved templates.
                object parameter = DevExpress.Mvvm.POCO.POCOViewModelExtensions.GetParentViewModel<IPanelViewModel>(chartPanel).ParameterWrapper.CreateDefaultParameter();
                ChartSettings chartSettings;
                ChartTemplateSettings chartTemplateSettings = parameter as ChartTemplateSettings;
                if (chartTemplateSettings != null)
                {
                    chartSettings = chartTemplateSettings.Template;
                }
                else
                {
                    ParameterTemplateSettings parameterTemplateSettings = parameter as ParameterTemplateSettings;
                    if (parameterTemplateSettings != null)
                    {
                        // If Value is not a ChartSettings, this cast throws InvalidCastException,
                        // which the catch below logs.
                        chartSettings = (ChartSettings)parameterTemplateSettings.Value;
                    }
                    else
                    {
                        chartSettings = parameter as ChartSettings;
                    }
                }
                // A parameter of none of the three shapes, or a null one, leaves chartSettings
                // null, so nothing is applied.
                if (chartSettings != null)
                {
                    Utils.Common.Logging.LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805373749));
                    ApplyTemplate(chartSettings);
                }
            }
            catch (Exception ex)
            {
                Utils.Common.Logging.LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805373724), ex, true);
            }
        }
    }
}
