/*
 * Backs a dialog for adding margin to, or removing it from, an isolated position. Setting Position
 * fills the display fields, and the connector supplies the allowed range for the current
 * direction. Each change to the amount or the direction recomputes the expected liquidation price
 * through the connector. The confirm command sends the signed amount and closes the dialog only
 * when the call succeeds. SetPercentCommand fills the amount as a fraction of the allowed maximum.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using OBVENO.DataFeedsCore;
using DevExpress.Mvvm;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Localization;
using Utils.Common.Logging;

internal sealed partial class AdjustMarginViewModel : ViewModelBase, IWithDefaultDialogSize
{
    private readonly IDataFeedSession _connector;
    private Position? _position;
    private decimal? _maxPrice;
    private string? _currency;
    private string? _securityCode;
    private decimal? _liquidationPrice;
    private decimal _value;
    private bool _isBusy;
    private decimal _margin;
    private DateTime? _expiration;
    private decimal _increment;
    private readonly ICommand _confirmCommand;
    /// <summary>
    /// Direction starts as adding; it sets the sign that GetMultiplier applies to the amount and
    /// which half of the connector's range becomes MaxPrice.
    /// </summary>
    private bool _isAdd = true;
    private readonly IDelegateCommand _setPercentCommand;
    private readonly Size _defaultDialogSize = new(300, 300);

    public AdjustMarginViewModel(IDataFeedSession connector)
    {
        if (connector == null)
        {
            throw new ArgumentNullException(nameof(connector));
        }

        _connector = connector;
        _confirmCommand = new AsyncCommand<CancelEventArgs>(ExecuteYesAsync, CanExecuteYesAsync);
        _setPercentCommand = new DelegateCommand<decimal>(ExecuteSetPercent, CanExecuteSetPercent);
    }

    public bool IsBusy
    {
        get => _isBusy;
        set => SetValue(ref _isBusy, value);
    }

    public Position? Position
    {
        get => _position;
        set => SetValue(ref _position, value, OnPositionChanged);
    }

    public decimal? MaxPrice
    {
        get => _maxPrice;
        // A change of MaxPrice updates SetPercentCommand, whose CanExecute depends on MaxPrice
        // being present.
        set => SetValue(ref _maxPrice, value, RaiseCanExecuteChanged);
    }

    public string? Currency
    {
        get => _currency;
        set => SetValue(ref _currency, value);
    }

    public string? SecurityCode
    {
        get => _securityCode;
        set => SetValue(ref _securityCode, value);
    }

    public decimal? LiquidationPrice
    {
        get => _liquidationPrice;
        set => SetValue(ref _liquidationPrice, value);
    }

    public decimal Value
    {
        get => _value;
        set
        {
            // The amount is clamped to 0 through MaxPrice: with MaxPrice 50, setting 80 stores 50
            // and setting -5 stores 0.
            value = Math.Max(value, 0);
            if (MaxPrice.HasValue)
            {
                value = Math.Min(value, MaxPrice.Value);
            }

            SetValue(ref _value, value, OnValueChanged);
        }
    }

    public decimal Margin
    {
        get => _margin;
        set => SetValue(ref _margin, value);
    }

    public DateTime? Expiration
    {
        get => _expiration;
        set => SetValue(ref _expiration, value);
    }

    public decimal Increment
    {
        get => _increment;
        set => SetValue(ref _increment, value);
    }

    public bool IsAdd
    {
        get => _isAdd;
        set => SetValue(ref _isAdd, value, RaiseValueChanged);
    }

    private void OnPositionChanged()
    {
        var position = Position;
        // A null position returns early, so the fields set from the previous position keep their
        // values.
        if (position == null)
        {
            return;
        }

        MaxPrice = GetMaxIsolatedMargin(position);
        Currency = position.Portfolio?.Currency?.ToString();
        Expiration = position.Security.Expiration;
        // Without risk data, Margin and LiquidationPrice show 0 rather than staying empty.
        Margin = position.Risk?.Margin ?? 0;
        SecurityCode = position.Security.Code;
        LiquidationPrice = position.Risk?.LiquidationPrice ?? 0;
        Increment = 1;
    }

    private void RaiseValueChanged()
    {
        // Switching direction swaps the range limit and clamps the current amount to it, so an
        // amount valid for adding cannot exceed the removal limit.
        MaxPrice = GetMaxIsolatedMargin(Position);
        if (MaxPrice is { } value)
        {
            Value = Math.Min(Value, value);
        }

        LiquidationPrice = GetLiquidationPrice(Value);
    }

    public Size DefaultDialogSize => _defaultDialogSize;

    private void OnValueChanged()
    {
        LiquidationPrice = GetLiquidationPrice(Value);
    }

    private decimal? GetLiquidationPrice(decimal value)
    {
        // Without a current margin, no new margin can be computed, so the displayed price is kept
        // as is.
        if (Position?.Risk?.Margin == null)
        {
            return LiquidationPrice;
        }

        // Example: margin 100 and amount 20 give 120 when adding and 80 when removing.
        var newIsolated = Position.Risk.Margin.Value + (value * GetMultiplier());
        return ((IDataFeedConnector)_connector).CalcLiquidationPrice(Position, newIsolated);
    }

    private decimal? GetMaxIsolatedMargin(Position position)
    {
        var (maxAdd, maxRemove) = ((IDataFeedConnector)_connector).CalcIsolatedMarginChangeRange(position);
        return IsAdd ? maxAdd : maxRemove;
    }

    private int GetMultiplier()
    {
        var sign = -1;
        return IsAdd ? 1 : sign;
    }

    public ICommand ConfirmCommand => _confirmCommand;

    private bool CanExecuteYesAsync(CancelEventArgs? cancelEventArgs)
    {
        return Position != null;
    }

    private async Task ExecuteYesAsync(CancelEventArgs? cancellationEventArgs)
    {
        try
        {
            // Cancel is set so the dialog closes only through the explicit Close after success and
            // stays open when the call fails.
            cancellationEventArgs.Cancel = true;

            IsBusy = true;
            // The amount is sent with its sign, so a removal goes to the connector as a negative
            // number.
            await ((IDataFeedConnector)_connector).ChangeIsolatedMarginAsync(Position, Value * GetMultiplier());
            this.GetService<ICurrentDialogService>().Close();
        }
        catch (ExchangeException ex)
        {
            IsBusy = false;
            LoggerHelper.LogWarn(this, $"{nameof(ExchangeException)}", new object[] { ex });

            this.GetService<IMessageBoxService>().Show(
                ex.DisplayText,
                Strings.AdjustMargin,
                MessageBoxButton.OK,
                MessageBoxImage.Warning);
        }
        catch (Exception ex)
        {
            IsBusy = false;
            LoggerHelper.LogError(this, $"{nameof(ExchangeException)}", ex, true);

            this.GetService<IMessageBoxService>().Show(
                Strings.FailedChangeIsolatedMarginMessage,
                Strings.AdjustMargin,
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }
        finally
        {
            // The catch blocks already clear IsBusy on failure, so this step matters mainly on the
            // success path.
            if (IsBusy)
            {
                IsBusy = false;
            }
        }
    }

    public IDelegateCommand SetPercentCommand => _setPercentCommand;

    private void ExecuteSetPercent(decimal percentage)
    {
        // The amount is the given fraction of the maximum; with MaxPrice 200, 0.25 gives 50, and
        // the Value setter then clamps the result.
        Value = (MaxPrice ?? default) * percentage;
    }

    /// <summary>
    /// The command is offered only when a maximum is known, so the 0 fallback above is never
    /// reached through the command.
    /// </summary>
    private bool CanExecuteSetPercent(decimal percentage) => MaxPrice.HasValue;

    private void RaiseCanExecuteChanged()
    {
        SetPercentCommand?.RaiseCanExecuteChanged();
    }
}
