/*
 * Shows a position's current leverage and margin mode and lets the user change them through a
 * dialog before sending them to the data-feed session. SetPosition stores the position and copies
 * its risk info into bindable range, step, tick and error properties. EditCommand seeds the
 * editable Leverage and IsIsolated from the actual values and opens the dialog with this view
 * model as its context. The dialog's OK button runs OkCommand, which calls
 * ChangeMarginParametersAsync and closes the dialog itself only when that call succeeds. A failure
 * is logged and shown in a message box, and the dialog stays open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using OBVENO.DataFeedsCore;
using DevExpress.Mvvm;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Localization;
using Utils.Common.Logging;

namespace ChartPanels;

internal sealed class LeverageSettingsViewModel : ViewModelBase, IWithDefaultDialogSize
{
    private bool enabled;
    private decimal minLeverage;
    private decimal maxLeverage;
    private decimal leverage;
    private bool isIsolated;
    private readonly IDataFeedSession account;
    private decimal actualLeverage;
    private decimal increment;
    private readonly Size defaultDialogSize = new Size(400, 465);
    private bool actualIsIsolated;
    private Position currentPosition;
    /// <summary>
    /// Default tick marks, kept until UpdateRiskInfo computes ticks from the position's leverage
    /// range.
    /// </summary>
    private decimal[] ticks = { 1, 25, 50, 75, 100 };
    private bool isBusy;
    private bool canChangeMarginType;
    private string cantChangeMarginTypeMessage;
    private IEnumerable<string> leverageErrorsSource;
    private bool hasLeverageErrors;
    /// <summary>
    /// Empty until a position with risk info is set.
    /// </summary>
    private decimal[] steps = { };
    private readonly ICommand editCommand;
    private readonly IAsyncCommand okCommand;

    public LeverageSettingsViewModel(IDataFeedSession account)
    {
        this.account = account ?? throw new ArgumentNullException(nameof(account));

        // The dialog's OK button passes CancelEventArgs, which the execute handler uses to control
        // whether the dialog closes.
        this.okCommand = new AsyncCommand<CancelEventArgs>(this.OnOkCommandExecuteAsync, this.OnOkCommandCanExecute);
        this.editCommand = new DelegateCommand(this.OnEditCommandExecute, this.OnEditCommandCanExecute);
    }

    public bool IsEnabled
    {
        get => this.enabled;
        set => this.SetValue(ref this.enabled, value);
    }

    public decimal Leverage
    {
        get => this.leverage;
        set => this.SetValue(ref this.leverage, value);
    }

    public bool IsIsolated
    {
        get => this.isIsolated;
        set => this.SetValue(ref this.isIsolated, value);
    }

    public decimal ActualLeverage
    {
        get => this.actualLeverage;
        private set => this.SetValue(ref this.actualLeverage, value);
    }

    public bool ActualIsIsolated
    {
        get => this.actualIsIsolated;
        private set => this.SetValue(ref this.actualIsIsolated, value);
    }

    public bool CanChangeMarginType
    {
        get => this.canChangeMarginType;
        set => this.SetValue(ref this.canChangeMarginType, value);
    }

    public string CantChangeMarginTypeMessage
    {
        get => this.cantChangeMarginTypeMessage;
        set => this.SetValue(ref this.cantChangeMarginTypeMessage, value);
    }

    public IEnumerable<string> LeverageErrorsSource
    {
        get => this.leverageErrorsSource;
        set => this.SetValue(ref this.leverageErrorsSource, value);
    }

    public bool HasLeverageErrors
    {
        get => this.hasLeverageErrors;
        set => this.SetValue(ref this.hasLeverageErrors, value);
    }

    public decimal MinLeverage
    {
        get => this.minLeverage;
        private set => this.SetValue(ref this.minLeverage, value);
    }

    public decimal MaxLeverage
    {
        get => this.maxLeverage;
        private set => this.SetValue(ref this.maxLeverage, value);
    }

    public decimal Increment
    {
        get => this.increment;
        private set => this.SetValue(ref this.increment, value);
    }

    public Position CurrentPosition
    {
        get => this.currentPosition;
        private set => this.SetValue(ref this.currentPosition, value);
    }

    public decimal[] Ticks
    {
        get => this.ticks;
        private set => this.SetValue(ref this.ticks, value);
    }

    public decimal[] Steps
    {
        get => this.steps;
        set => this.SetValue(ref this.steps, value);
    }

    public bool IsBusy
    {
        get => this.isBusy;
        private set => this.SetValue(ref this.isBusy, value);
    }

    public Size DefaultDialogSize => this.defaultDialogSize;

    public void SetPosition(Position position)
    {
        this.CurrentPosition = position;

        this.UpdateRiskInfo(position);
    }

    private void UpdateRiskInfo(Position position)
    {
        // With no position or no risk info only IsEnabled changes, so the other properties keep
        // the values from the previous position.
        var risk = position?.Risk;
        if (risk is null)
        {
            this.IsEnabled = false;
            return;
        }

        var actualLeverage = risk.Leverage;
        var (rangeFrom, rangeTo) = risk.LeverageRange;

        // Editing is allowed only when the exchange reports a current leverage.
        this.IsEnabled = actualLeverage != null;

        // The range may arrive in either order, so (50, 1) becomes min 1 and max 50.
        var minLeverage = Math.Min(rangeFrom, rangeTo);
        var maxLeverage = Math.Max(rangeFrom, rangeTo);

        // MinLeverage is only assigned further below, so this fallback uses the value left from
        // the previous call, or zero on the first call.
        this.ActualLeverage = actualLeverage ?? this.MinLeverage;

        this.CanChangeMarginType = risk.CanChangeMarginType;
        this.CantChangeMarginTypeMessage = risk.CantChangeMarginTypeMessage;

        var leverageErrors = this.GetLeverageErrors(risk);
        this.LeverageErrorsSource = leverageErrors.ToArray();
        this.HasLeverageErrors = this.LeverageErrorsSource.Any();

        // If leverage cannot be reduced, the lower bound rises to the current leverage: with range
        // 1..100 and actual 20 the range becomes 20..100.
        this.MinLeverage = risk.CanReduceLeverage
            ? minLeverage
            : this.ActualLeverage;

        this.MaxLeverage = maxLeverage;
        this.Increment = risk.LeverageIncrement;
        // Sections supplied by the risk info take precedence over the evenly spaced steps built
        // from the increment.
        this.Steps = risk.LeverageSections ?? this.GetSections(this.MinLeverage, this.MaxLeverage, this.Increment).ToArray();
        this.Ticks = this.GetTicks(this.MinLeverage, this.MaxLeverage);
        this.ActualIsIsolated = risk.IsIsolated ?? false;
    }

    private IEnumerable<string> GetLeverageErrors(RiskInfo risk)
    {
        // A message is added only when the action is disallowed and the exchange supplied text for
        // it, so a denial without text produces no error.
        if (!risk.CanReduceLeverage && risk.CantReduceLeverageMessage is { } reduceMessage)
        {
            yield return reduceMessage;
        }

        if (!risk.CanAddLeverage && risk.CantAddLeverageMessage is { } addMessage)
        {
            yield return addMessage;
        }
    }

    /// <summary>
    /// Yields min, min + inc and so on while below max, so max itself is excluded: (1, 100, 25)
    /// gives 1, 26, 51, 76.
    /// </summary>
    private IEnumerable<decimal> GetSections(decimal min, decimal max, decimal inc)
    {
        for (var i = min; i < max; i += inc)
        {
            yield return i;
        }
    }

    /// <summary>
    /// Five ticks when max is divisible by 4, otherwise six. The first tick is min and the rest are
    /// multiples of max / (count - 1). For max 100 that is min, 25, 50, 75, 100; for max 125 it is
    /// min, 25, 50, 75, 100, 125.
    /// </summary>
    private decimal[] GetTicks(decimal min, decimal max)
    {
        var partsCount = max % 4 == 0 ? 5 : 6;
        var result = new decimal[partsCount];

        result[0] = min;
        var incr = max / (partsCount - 1);
        for (var i = 1; i < result.Length; i++)
        {
            result[i] = i * incr;
        }

        return result;
    }

    public ICommand EditCommand => this.editCommand;

    private bool OnEditCommandCanExecute()
    {
        return this.IsEnabled;
    }

    private void OnEditCommandExecute()
    {
        // The dialog edits these copies, so the Actual values change only on the next SetPosition.
        this.Leverage = this.ActualLeverage;
        this.IsIsolated = this.ActualIsIsolated;

        // OK is the default button and runs OkCommand. Cancel is the cancel button and has no
        // command, so it just closes the dialog.
        this.GetService<IDialogService>(nameof(IDialogService)).ShowDialog(
            new List<UICommand>
            {
                new(
                    nameof(this.okCommand),
                    Strings.OKButton,
                    this.OkCommand,
                    true,
                    false),
                new(
                    nameof(System.Windows.Window.Close),
                    Strings.Cancel,
                    null,
                    false,
                    true)
            },
            Strings.ChangeMarginType,
            typeof(ChangeMarginTypeDialog).GetViewKey(),
            this);
    }

    public IAsyncCommand OkCommand => this.okCommand;

    /// <summary>
    /// OK can always be clicked, even while a request is in progress.
    /// </summary>
    private bool OnOkCommandCanExecute(CancelEventArgs args)
    {
        return true;
    }

    private async Task OnOkCommandExecuteAsync(CancelEventArgs args)
    {
        try
        {
            // Cancelling the close keeps the dialog open while the request runs and after a
            // failure; it is closed explicitly only after success.
            args.Cancel = true;
            this.IsBusy = true;

            await this.account
                .ChangeMarginParametersAsync(this.CurrentPosition, this.IsIsolated, this.Leverage);

            this.GetService<ICurrentDialogService>()?.Close();
        }
        catch (ExchangeException e)
        {
            // Exchange errors carry their own display text and are shown as a warning; any other
            // exception gets a generic error message.
            this.IsBusy = false;
            this.LogWarn($"{nameof(OnOkCommandExecuteAsync)} failed", e);
            this.GetService<IMessageBoxService>().Show(e.DisplayText, Strings.ChangeMarginType,
                MessageBoxButton.OK,
                MessageBoxImage.Warning);
        }
        catch (Exception e)
        {
            this.IsBusy = false;
            this.LogError($"{nameof(OnOkCommandExecuteAsync)} failed", e, true);

            this.GetService<IMessageBoxService>().Show(Strings.FailedChangeMarginTypeMessage, Strings.ChangeMarginType,
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }
        finally
        {
            // Clears the busy flag on the success path, because the catch blocks have already
            // cleared it.
            if (this.IsBusy) 
                this.IsBusy = false;
        }
    }
}
