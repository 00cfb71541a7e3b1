/*
 * Presents an ATM strategy model in the strategy list. It copies the model's activation flag,
 * account, instrument and T+ limit, and turns the base's ActualState into short and long status
 * texts. ApplyModel has to run each time a model is assigned, because that is where these values
 * are copied and the status is refreshed. The command methods hand the current model to the
 * injected strategy collection, and IsStarted reports activation rather than the run state.
 */
using System;
using System.Collections.Generic;
using OBVENO.Strategies;
using OBVENO.Strategies.ATM;
using DevExpress.Mvvm;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.Strategies;

internal sealed class AtmStrategyViewModel : StrategyViewModel
{
    public bool IsActivated
    {
        get => isActivated;
        set
        {
            // Returning early on an equal value means PropertyChanged is raised only for a real
            // change.
            if (EqualityComparer<bool>.Default.Equals(this.isActivated, value))
                return;

            isActivated = value;
            RaisePropertyChanged(nameof(IsActivated));
        }
    }

    /// <summary>
    /// The strategy type is fixed to ATM here, and a null collection throws immediately.
    /// </summary>
    public AtmStrategyViewModel(IStrategyCollection service) : base(StrategyTypes.ATM) => this.service = service ?? throw new ArgumentNullException(nameof(service));

    /// <summary>
    /// This is null when there is no model or the model is not an ATM strategy; the command methods
    /// that apply the null-forgiving operator expect a model to be set.
    /// </summary>
    private IATMStrategy? getStrategy => Model as IATMStrategy;
    public override bool IsStarted => IsActivated;

    public override bool CanPause() => true;
    public override void Pause()
    {
        this.service.AddStrategy(getStrategy!);
    }
    /// <summary>
    /// Start is offered when there is no ATM model, or when the model is in any state other than
    /// Started.
    /// </summary>
    public override bool CanStart() => getStrategy is null || getStrategy.State != StrategyStates.Started;
    public override void Start()
    {
        this.service.RemoveStrategy(getStrategy!);
    }
    public override bool CanStop() => !(getStrategy is null) && getStrategy.State == StrategyStates.Started;
    public override void Stop()
    {
        this.service.StopStrategy(getStrategy!);
    }

    public override void Delete() => this.service.AddStrategy(getStrategy!);

    /// <summary>
    /// Reset is offered only for an ATM model that is not activated.
    /// </summary>
    public override bool CanReset() => !(getStrategy is null) && !getStrategy.IsActivated;

    public override void Reset()
    {
        var dialogService = GetService<IDialogService>(EmbeddedStringLoader.Lookup(1805348252));
        DialogExtensions2.ConfirmStrategyGroup(dialogService, getStrategy!, this, false, null);
    }

    protected override void ApplyModel(IStrategy? model)
    {
        base.ApplyModel(model);
        // Comparing with true turns a missing model (a null result) into false.
        IsActivated = getStrategy?.IsActivated == true;

        AccountId = Model?.Portfolio?.AccountID;
        Instrument = Model?.Security?.SecurityId;
        TPlusLimit = getStrategy?.TPlusLimit;

        // This must come after IsActivated is set, because the Started branch reads it.
        RefreshStatus();
    }
    private void RefreshStatus()
    {
        // Any state other than these three leaves the previous display texts in place. For
        // example, Started with IsActivated false shows the started texts rather than the
        // activated ones.
        switch (ActualState)
        {
            case StrategyStates.Stopped:
                DisplayState = Strings.StrategyStoppedShort;
                DisplayStateDescription = Strings.StrategyStoppedMessage;
                break;
            case StrategyStates.Suspended:
                DisplayState = Strings.StrategySuspendedShort;
                DisplayStateDescription = Strings.StrategySuspendedMessage;
                break;
            case StrategyStates.Started:
                if (IsActivated)
                {
                    DisplayState = Strings.StrategyActivatedShort;
                    DisplayStateDescription = Strings.StrategyActivatedMessage;
                }
                else
                {
                    DisplayState = Strings.StrategyStartedShort;
                    DisplayStateDescription = Strings.StrategyStartedMessage;
                }
                break;
        }
    }
    private bool isActivated;
    private readonly IStrategyCollection service;
}
