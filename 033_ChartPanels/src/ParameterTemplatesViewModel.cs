/*
 * Manages named parameter templates for one panel wrapper. Saving reads the wrapper's
 * System-targeted parameter, and applying a template pushes its stored value back with
 * ParameterSource.Template. A default template is kept per instanceName in the provider, and the
 * IsDefault flags on the items are kept in step with it on creation, rename, deletion and the
 * set-default command. The load-default command asks for confirmation and then resets the wrapper
 * to a freshly created default parameter.
 */
using System;
using System.Linq;
using System.Windows.Input;
using DevExpress.Mvvm;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Localization;
using Utils.Common.Settings;

internal sealed class ParameterTemplatesViewModel : ParameterTemplateCollectionViewModel<ParameterTemplateSettings, ChartPanels.ITemplate>
{
    private readonly string instanceName;
    private readonly IParameterPanelWrapper source;
    private readonly IDefaultParameterTemplateProvider defaultParameterTemplatesProvider;
    private readonly ICommand setDefaultCommand;
    private readonly ICommand loadDefaultCommand;

    public ParameterTemplatesViewModel(SettingsGroup settings, IParameterPanelWrapper source, IDefaultParameterTemplateProvider defaultCmoTemplatesProvider, FavoriteTemplatesViewModel args, string instanceName)
        : base(settings, args.TemplatesSource, args)
    {
        // All three dependencies are checked up front, because the commands and overrides use them
        // without further null checks.
        this.source = source ?? throw new ArgumentNullException(nameof(source));

        this.defaultParameterTemplatesProvider = defaultCmoTemplatesProvider ?? throw new ArgumentNullException(nameof(defaultCmoTemplatesProvider));

        this.instanceName = instanceName ?? throw new ArgumentNullException(nameof(instanceName));

        TemplateExtension = EmbeddedStringLoader.Lookup(1805349803);

        // The provider is updated before any flag changes. If SetDefault throws, the items keep
        // their old IsDefault values and the error is logged. The command is enabled only while an
        // item is selected.
        setDefaultCommand = new DevExpress.Mvvm.DelegateCommand(delegate
            {
                try
                {
                    ParameterTemplateItemViewModel selectedItem = SelectedItem;
                    defaultParameterTemplatesProvider.SetDefault(this.instanceName, selectedItem.Name);
                    // Every flagged item is cleared, including the selected one if it was already
                    // default. After the next line, only the selected item is flagged.
                    foreach (ParameterTemplateItemViewModel item in ItemsSource.Where((ParameterTemplateItemViewModel x) => x.IsDefault))
                    {
                        item.IsDefault = false;
                    }

                    selectedItem.IsDefault = true;
                }
                catch (Exception exception)
                {
                    Utils.Common.Logging.LoggerHelper.LogError(this, Strings.SetDefaultTemplateSettingsError, exception, true);
                }
            }, () => SelectedItem != null);
        loadDefaultCommand = new DevExpress.Mvvm.DelegateCommand(delegate
            {
                try
                {
                    // If the dialog gives no result, it is treated as None. Only an explicit Yes
                    // resets the parameters.
                    if (ViewExtension.GetMessageBoxResult(CommonDialogsExtensions.ShowMessageBox(this.GetService<IDialogService>(), this, delegate(ICustomMessageBoxConfig x)
                            {
                                x.Message(Strings.LoadDefaultPanelParamtersMessage).Caption(DisplayTitle).Buttons(System.Windows.MessageBoxButton.YesNo)
                                    .Icon(System.Windows.MessageBoxImage.Question);
                            }), System.Windows.MessageBoxResult.None) == System.Windows.MessageBoxResult.Yes)
                    {
                        object parameter = this.source.CreateDefaultParameter();
                        // The reset uses the same Template source as applying a template, so the
                        // wrapper handles both in the same way.
                        this.source.ChangeParameter(ParameterSource.Template, parameter);
                    }
                }
                catch (Exception exception)
                {
                    Utils.Common.Logging.LoggerHelper.LogError(this, Strings.SetDefaultTemplateSettingsError, exception, true);
                }
            });
    }

    public ICommand SetDefaultCommand
    {
        get
        {
            return setDefaultCommand;
        }
    }

    public ICommand LoadDefaultCommand
    {
        get
        {
            return loadDefaultCommand;
        }
    }

    /// <summary>
    /// The base class receives the wrapper's parameter read for ParameterTargets.System.
    /// </summary>
    protected override object GetParameter()
    {
        return source.GetParameter(ParameterTargets.System);
    }

    protected override void OnApplyTemplate(ParameterTemplateSettings model)
    {
        source.ChangeParameter(ParameterSource.Template, model.Value);
    }

    /// <summary>
    /// Items are marked default by exact, case-sensitive string equality with the stored name. With
    /// "Scalp" stored, an item named "Scalp" is flagged but "scalp" is not.
    /// </summary>
    protected override ParameterTemplateItemViewModel CreateItem(string name)
    {
        ParameterTemplateItemViewModel parameterTemplateItemViewModel = base.CreateItem(name);
        var defaultName = defaultParameterTemplatesProvider.GetDefaultName(instanceName);
        parameterTemplateItemViewModel.IsDefault = defaultName == name;
        return parameterTemplateItemViewModel;
    }

    protected override void OnRenamed(string oldName, ParameterTemplateItemViewModel item)
    {
        // The base rename runs first, so item.Name already holds the new name. This lets the
        // stored default follow the rename.
        base.OnRenamed(oldName, item);
        if (item.IsDefault)
        {
            defaultParameterTemplatesProvider.SetDefault(instanceName, item.Name);
        }
    }

    protected override void OnDeleted(ParameterTemplateItemViewModel model)
    {
        // Deleting the default template removes the stored default for this instance, which leaves
        // it with no default rather than moving the flag to another item.
        base.OnDeleted(model);
        if (model.IsDefault)
        {
            defaultParameterTemplatesProvider.Delete(instanceName);
        }
    }
}
