/*
 * Drives a dialog over an ATM strategy model taken from the dialog parameter. The add-template
 * command asks the dialog service for a new template built from that model and saves it to the
 * template store only when the prompt is confirmed. The OK command marks the dialog as accepted
 * and closes the current window, so the caller reads IsOk after the dialog returns. The dialog
 * asks for a default size of 450 by 530.
 */
using DevExpress.Mvvm;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Platform.Settings.Strategies;

internal sealed class StrategyTemplateDialogViewModel : ModelViewModelBase<OBVENO.Strategies.ATM.IATMStrategy>, IWithDefaultDialogSize
{
    private readonly ITemplateStore _templateStore;
    private bool _yesNoButtons;
    private readonly System.Windows.Size _defaultDialogSize;
    private bool _isOk;
    private readonly System.Windows.Input.ICommand _addTemplateCommand;
    private readonly IDelegateCommand _okCommand;

    public StrategyTemplateDialogViewModel(ITemplateStore templateStore) {
        if (templateStore == null) {
            throw new System.ArgumentNullException(EmbeddedStringLoader.Lookup(1805256245));
        } _templateStore = templateStore;
        _defaultDialogSize = new System.Windows.Size(450d, 530d);
        _addTemplateCommand = new DelegateCommand(() => {
            // Prompts for a new template built from the current strategy model; only a result that
            // is confirmed and carries a template reaches the store.
            DialogResult<StrategyTemplateSettings> result = TemplateValidationExtensions.PromptNewTemplate(this.GetService<IDialogService>(), _templateStore, Model, this);
            if (!result.IsOk || result.Result == null) {
                return;
            }
            _templateStore.SaveTemplate(result.Result);
        });
        _okCommand = new DelegateCommand(ConfirmAndClose);
    }

    public System.Windows.Size DefaultDialogSize
    {
        get { return _defaultDialogSize; }
    }

    public bool YesNoButtons { get
    {
        return _yesNoButtons;
    } set { base.SetProperty<bool>(ref _yesNoButtons, value, EmbeddedStringLoader.Lookup(1805256192)); }
    }

    public bool IsOk { get
    {
        // Only ConfirmAndClose sets this, always to true, so it stays false if the window is
        // closed any other way.
        return _isOk;
    } private set => _isOk = value; }

    protected override void OnModelChanged(OBVENO.Strategies.ATM.IATMStrategy model) { }

    protected override void OnParameterChanged(object parameter) { base.OnParameterChanged(parameter);
        // A parameter that is not an IATMStrategy sets Model to null.
        OBVENO.Strategies.ATM.IATMStrategy strategy = parameter as OBVENO.Strategies.ATM.IATMStrategy; Model = strategy;
    }

    public System.Windows.Input.ICommand AddTemplateCommand
    {
        get { return _addTemplateCommand; }
    }

    public IDelegateCommand OkCommand
    {
        get { return _okCommand; }
    }

    /// <summary>
    /// IsOk is set before closing so that code reacting to the close already sees true. The cast
    /// throws InvalidCastException if the current dialog service is not also an
    /// ICurrentWindowService.
    /// </summary>
    private void ConfirmAndClose() { IsOk = true; ((ICurrentWindowService)this.GetService<ICurrentDialogService>()).Close(); }
}
