/*
 * Shows one trading position as bindable properties and offers a command that closes it.
 * ApplyModel copies the position's account, security, quantities, P&L, optional risk block and
 * security market data into properties. Each property setter raises PropertyChanged only when its
 * value really changes. ClosePositionCommand is enabled while Volume is non-zero. Running it
 * passes a confirmation step and a further dialog, and only then hands the current Model to the
 * order handler.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Localization;
using OBVENO.DataFeedsCore;
using Utils.Common.Logging;

/// <summary>
/// Derives from EditableViewModel, and the ApplyModel override below is where a Position becomes
/// property values. ClosePosition reads the inherited Model again when the command runs.
/// </summary>
[ClassFeature]
internal sealed class PositionViewModel : EditableViewModel<OBVENO.DataFeedsCore.Position>
{
    /// <summary>
    /// Used in two roles. It goes to the error dialog as an IDataFeedHost, and ClosePosition casts
    /// it to IOrderProcessor for the pending-order check. An instance that lacks IOrderProcessor
    /// throws InvalidCastException at that cast.
    /// </summary>
    private readonly IDataFeedHost _mainViewModel;
    /// <summary>
    /// Is called only after both dialogs in ClosePosition let the close go ahead.
    /// </summary>
    private readonly IOrderExecutionHandler _orderController;
    /// <summary>
    /// Backing fields for the public properties below. ApplyModel writes them through the setters,
    /// never directly, so every change still raises its notification.
    /// </summary>
    [FieldDescription]
    private string _accountID;
    [FieldDescription]
    private string _code;
    [FieldDescription]
    private SecType _securityType;
    [FieldDescription]
    private TPlusLimits? _tPlusLimit;
    [FieldDescription]
    private decimal _volume;
    [FieldDescription]
    private decimal _averagePrice;
    [FieldDescription]
    private decimal _unrealizedPnL;
    [FieldDescription]
    private decimal _realizedPnL;
    [FieldDescription]
    private decimal _commission;
    [FieldDescription]
    private PositionAveragePriceValueTypes _averagePriceValueType;
    [FieldDescription]
    private decimal _averagePriceValueTypeThreshold;
    [FieldDescription]
    private bool _hasRiskInfo;
    [FieldDescription]
    private decimal? _leverage;
    [FieldDescription]
    private bool? _isIsolated;
    [FieldDescription]
    private decimal? _margin;
    [FieldDescription]
    private decimal? _maintenanceMargin;
    [FieldDescription]
    private decimal? _initialMargin;
    [FieldDescription]
    private decimal? _marginRate;
    [FieldDescription]
    private decimal? _liquidationPrice;
    [FieldDescription]
    private decimal? _markPrice;
    [FieldDescription]
    private decimal? _fundingRate;
    [FieldDescription]
    private DateTime? _nextFundingTime;
    [FieldDescription]
    private string _exchange;
    
    /// <summary>
    /// Is null until ClosePositionCommand is first read. It is then built once with ClosePosition
    /// and CanClosePosition and reused by every later binding.
    /// </summary>
    private DelegateCommand _closePositionCommand;
    /// <summary>
    /// Both dependencies are required, and a null one throws ArgumentNullException naming the
    /// parameter. All properties keep their type defaults until ApplyModel runs.
    /// </summary>
    public PositionViewModel(IDataFeedHost mainViewModel, IOrderExecutionHandler orderController)
    {
        _mainViewModel = mainViewModel ?? throw new ArgumentNullException(nameof(mainViewModel));
        _orderController = orderController ?? throw new ArgumentNullException(nameof(orderController));
    }
    
    /// <inheritdoc />
    protected override void ApplyModel(OBVENO.DataFeedsCore.Position model)
    {
        // A null model resets every field to a neutral state: strings and nullable values become
        // null, decimals become zero, SecurityType becomes SecType.Unspecified and AveragePriceValueType
        // becomes Percent. Each setter raises PropertyChanged only when its value actually
        // changes, so reapplying the same model raises no events.
        AccountID = model?.AccountID;
        // Security can be missing on a non-null model, and then SecurityType, Exchange, Code,
        // MarkPrice, FundingRate and NextFundingTime take their neutral values as well.
        SecurityType = model?.Security?.Type ?? SecType.Unspecified;
        Exchange = model?.Security?.Exchange;
        Code = model?.Security?.Code;
        TPlusLimit = model?.TPlusLimit;
        Volume = model?.Volume ?? decimal.Zero;
        AveragePrice = model?.AveragePrice ?? decimal.Zero;
        UnrealizedPnL = model?.UnrealizedPnL ?? decimal.Zero;
        RealizedPnL = model?.RealizedPnL ?? decimal.Zero;
        Commission = model?.Commission ?? decimal.Zero;
        AveragePriceValueType = model?.AveragePriceValueType ?? PositionAveragePriceValueTypes.Percent;
        // The threshold follows the model's value type, not the property set above. Points gives
        // 50, Currency gives 100, and Percent, Tick, TickCost or a null model give 0. A value
        // outside the named members throws ArgumentOutOfRangeException. By then the properties
        // above already hold the new model's values, while the ones below still hold the previous
        // model's values.
        AveragePriceValueTypeThreshold = model?.AveragePriceValueType switch
        {
            null => 0,
            PositionAveragePriceValueTypes.Percent => 0,
            PositionAveragePriceValueTypes.Tick => 0,
            PositionAveragePriceValueTypes.TickCost => 0,
            PositionAveragePriceValueTypes.Points => 50,
            PositionAveragePriceValueTypes.Currency => 100,
            _ => throw new ArgumentOutOfRangeException()
        };

        // Is true whenever a Risk object exists, even if all its fields are null. So the flag and
        // the individual nullable values below must be checked separately.
        HasRiskInfo  = model?.Risk != null;
        Leverage     = model?.Risk?.Leverage;
        IsIsolated   = model?.Risk?.IsIsolated;
        Margin           = model?.Risk?.Margin;
        LiquidationPrice = model?.Risk?.LiquidationPrice;
        MarginRate       = model?.Risk?.MarginRate;
        MaintenanceMargin = model?.Risk?.MaintenanceMargin;
        InitialMargin     = model?.Risk?.InitialMargin;

        // Market-state populated from Security; the view model keeps nextFundingTime in local
        // terms.
        MarkPrice        = model?.Security?.MarkPrice;
        // MarkPrice, FundingRate and NextFundingTime come from Security, not from Risk, so they
        // can be set while HasRiskInfo is false.
        FundingRate      = model?.Security?.FundingRate;
        // ToLocalTime converts to the machine's time zone. For example, 08:00 UTC is shown as
        // 10:00 on a UTC+2 machine.
        NextFundingTime  = model?.Security?.NextFundingTime?.ToLocalTime();
    }

    /// <summary>
    /// Only zero disables closing, so a negative volume still enables the command. For example,
    /// Volume of -3 passes, while 0 or a null model (which sets Volume to 0) does not.
    /// </summary>
    private bool CanClosePosition() => Volume != decimal.Zero;

    [MethodOptions(Category = "CanClosePosition")]
    private void ClosePosition()
    {
        // The confirmation box appears only when IsOrderPending returns false. If an order is
        // pending, the && short-circuits and the box is skipped. Any answer other than Yes stops
        // the close here.
        if (((IOrderProcessor)_mainViewModel).IsOrderPending() == false &&
            DialogExtensions3.ShowConfiguredMessageBox(this, Strings.OrderStatesError, Strings.ClosePositionTitle, MessageBoxButton.YesNo,
             MessageBoxImage.Exclamation, Strings.ClosePositionConfirmation) != MessageBoxResult.Yes)
        {
            // The decline is logged before the early return, and nothing reaches the order
            // handler.
            LoggerHelper.LogInfo(this, Strings.PositionClosedMessage);

            return;
        }

        // A second gate: a false result ends the method silently, with no log entry. A null Model
        // passes a null Portfolio.
        if (DialogExtensions.ShowRithmicErrorDialog(this.GetService<IDialogService>(Strings.ClosePositionTitle),
                this.GetParentViewModel<object>(), _mainViewModel,
                Model?.Portfolio) == false)
            return;

        // Hands over the Model object as it is at this moment. If ApplyModel has since run with a
        // newer position, that newer one is sent.
        _orderController.OnPositionClosed(Model);
    }

    #region public props

    /// <summary>
    /// Gets or sets accountID.
    /// </summary>
    public string AccountID
    {
        get => _accountID;
        set
        {
            // The default string comparer is ordinal and case-sensitive, so "abc" replaced by
            // "ABC" raises a notification. Two nulls count as equal and raise none.
            if (EqualityComparer<string>.Default.Equals(_accountID, value))
                return;
            _accountID = value;
            RaisePropertyChanged(nameof(AccountID));
        }
    }

    /// <summary>
    /// Gets or sets code.
    /// </summary>
    public string Code
    {
        get => _code;
        set
        {
            if (EqualityComparer<string>.Default.Equals(_code, value))
                return;
            _code = value;
            RaisePropertyChanged(nameof(Code));
        }
    }

    /// <summary>
    /// Gets or sets securityType.
    /// </summary>
    public SecType SecurityType
    {
        get => _securityType;
        set
        {
            if (EqualityComparer<SecType>.Default.Equals(_securityType, value))
                return;
            _securityType = value;
            RaisePropertyChanged(nameof(SecurityType));
        }
    }

    /// <summary>
    /// Gets or sets tPlusLimit.
    /// </summary>
    public TPlusLimits? TPlusLimit
    {
        get => _tPlusLimit;
        set
        {
            // For nullable values, null and a value always differ, so moving from a limit to null
            // raises a notification, while null to null does not.
            if (EqualityComparer<TPlusLimits?>.Default.Equals(_tPlusLimit, value))
                return;
            _tPlusLimit = value;
            RaisePropertyChanged(nameof(TPlusLimit));
        }
    }

    /// <summary>
    /// Gets or sets volume.
    /// </summary>
    public decimal Volume
    {
        get => _volume;
        set
        {
            // Decimal equality ignores scale, so replacing 1.0 with 1.00 raises no notification,
            // and the stored value keeps its old scale.
            if (EqualityComparer<decimal>.Default.Equals(_volume, value))
                return;
            _volume = value;
            RaisePropertyChanged(nameof(Volume));
        }
    }

    /// <summary>
    /// Gets or sets averagePrice.
    /// </summary>
    public decimal AveragePrice
    {
        get => _averagePrice;
        set
        {
            if (EqualityComparer<decimal>.Default.Equals(_averagePrice, value))
                return;
            _averagePrice = value;
            RaisePropertyChanged(nameof(AveragePrice));
        }
    }

    /// <summary>
    /// Gets or sets unrealizedPnL.
    /// </summary>
    public decimal UnrealizedPnL
    {
        get => _unrealizedPnL;
        set
        {
            if (EqualityComparer<decimal>.Default.Equals(_unrealizedPnL, value))
                return;
            _unrealizedPnL = value;
            RaisePropertyChanged(nameof(UnrealizedPnL));
        }
    }

    /// <summary>
    /// Gets or sets realizedPnL.
    /// </summary>
    public decimal RealizedPnL
    {
        get => _realizedPnL;
        set
        {
            if (EqualityComparer<decimal>.Default.Equals(_realizedPnL, value))
                return;
            _realizedPnL = value;
            RaisePropertyChanged(nameof(RealizedPnL));
        }
    }

    /// <summary>
    /// Gets or sets commission.
    /// </summary>
    public decimal Commission
    {
        get => _commission;
        set
        {
            if (EqualityComparer<decimal>.Default.Equals(_commission, value))
                return;
            _commission = value;
            RaisePropertyChanged(nameof(Commission));
        }
    }

    /// <summary>
    /// Gets or sets priceValueType.
    /// </summary>
    public PositionAveragePriceValueTypes AveragePriceValueType
    {
        get => _averagePriceValueType;
        set
        {
            if (EqualityComparer<PositionAveragePriceValueTypes>.Default.Equals(_averagePriceValueType, value))
                return;
            _averagePriceValueType = value;
            RaisePropertyChanged(nameof(AveragePriceValueType));
        }
    }

    /// <summary>
    /// Gets or sets priceValueTypeThreshold.
    /// </summary>
    public decimal AveragePriceValueTypeThreshold
    {
        get => _averagePriceValueTypeThreshold;
        set
        {
            if (EqualityComparer<decimal>.Default.Equals(_averagePriceValueTypeThreshold, value))
                return;
            _averagePriceValueTypeThreshold = value;
            RaisePropertyChanged(nameof(AveragePriceValueTypeThreshold));
        }
    }

    /// <summary>
    /// Gets or sets hasRiskInfo.
    /// </summary>
    public bool HasRiskInfo
    {
        get => _hasRiskInfo;
        set
        {
            if (EqualityComparer<bool>.Default.Equals(_hasRiskInfo, value))
                return;
            _hasRiskInfo = value;
            // A view can use this notification to show or hide the risk fields as a group. Those
            // fields are null when no Risk exists.
            RaisePropertyChanged(nameof(HasRiskInfo));
        }
    }

    /// <summary>
    /// Null when the model or its Risk is missing. The same holds for IsIsolated and every
    /// margin-related property below.
    /// </summary>
    public decimal? Leverage
    {
        get => _leverage;
        set
        {
            if (EqualityComparer<decimal?>.Default.Equals(_leverage, value))
                return;
            _leverage = value;
            RaisePropertyChanged(nameof(Leverage));
        }
    }

    public bool? IsIsolated
    {
        get => _isIsolated;
        set
        {
            if (EqualityComparer<bool?>.Default.Equals(_isIsolated, value))
                return;
            _isIsolated = value;
            RaisePropertyChanged(nameof(IsIsolated));
        }
    }

    public decimal? Margin
    {
        get => _margin;
        set
        {
            if (EqualityComparer<decimal?>.Default.Equals(_margin, value))
                return;
            _margin = value;
            RaisePropertyChanged(nameof(Margin));
        }
    }

    public decimal? MaintenanceMargin
    {
        get => _maintenanceMargin;
        set
        {
            if (EqualityComparer<decimal?>.Default.Equals(_maintenanceMargin, value))
                return;
            _maintenanceMargin = value;
            RaisePropertyChanged(nameof(MaintenanceMargin));
        }
    }

    public decimal? InitialMargin
    {
        get => _initialMargin;
        set
        {
            if (EqualityComparer<decimal?>.Default.Equals(_initialMargin, value))
                return;
            _initialMargin = value;
            RaisePropertyChanged(nameof(InitialMargin));
        }
    }

    public decimal? MarginRate
    {
        get => _marginRate;
        set
        {
            if (EqualityComparer<decimal?>.Default.Equals(_marginRate, value))
                return;
            _marginRate = value;
            RaisePropertyChanged(nameof(MarginRate));
        }
    }

    public decimal? LiquidationPrice
    {
        get => _liquidationPrice;
        set
        {
            if (EqualityComparer<decimal?>.Default.Equals(_liquidationPrice, value))
                return;
            _liquidationPrice = value;
            RaisePropertyChanged(nameof(LiquidationPrice));
        }
    }

    /// <summary>
    /// Null when the model or its Security is missing. Its value is set from Security without
    /// reading Risk.
    /// </summary>
    public decimal? MarkPrice
    {
        get => _markPrice;
        set
        {
            if (EqualityComparer<decimal?>.Default.Equals(_markPrice, value))
                return;
            _markPrice = value;
            RaisePropertyChanged(nameof(MarkPrice));
        }
    }

    public decimal? FundingRate
    {
        get => _fundingRate;
        set
        {
            if (EqualityComparer<decimal?>.Default.Equals(_fundingRate, value))
                return;
            _fundingRate = value;
            RaisePropertyChanged(nameof(FundingRate));
        }
    }

    /// <summary>
    /// Holds local time because ApplyModel calls ToLocalTime. A value whose Kind is already Local
    /// passes through unchanged, while one with Kind Unspecified is treated as UTC and shifted.
    /// </summary>
    public DateTime? NextFundingTime
    {
        get => _nextFundingTime;
        set
        {
            if (EqualityComparer<DateTime?>.Default.Equals(_nextFundingTime, value))
                return;
            _nextFundingTime = value;
            RaisePropertyChanged(nameof(NextFundingTime));
        }
    }

    /// <summary>
    /// Gets or sets exchange.
    /// </summary>
    public string Exchange
    {
        // Is set from Security.Exchange next to SecurityType and Code, and falls back to null when
        // Security is missing.
        get => _exchange;
        set
        {
            if (EqualityComparer<string>.Default.Equals(_exchange, value))
                return;
            _exchange = value;
            RaisePropertyChanged(nameof(Exchange));
        }
    }

    /// <summary>
    /// Gets closePositionCommand.
    /// </summary>
    public DelegateCommand ClosePositionCommand => _closePositionCommand ??= new DelegateCommand(ClosePosition, CanClosePosition, true);

    #endregion
}
