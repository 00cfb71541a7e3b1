/*
 * Mirrors the account figures of a Portfolio as change-notifying properties for display.
 * ApplyModel, the EditableViewModel override, copies each figure into its property, or sets every
 * property to null when given null. Each setter stores the new value and raises PropertyChanged
 * only when it differs from the stored one, so applying an unchanged portfolio again raises no
 * notifications.
 */
using OBVENO.DataFeedsCore;

[ClassFeature]
internal sealed class PortfolioModel : EditableViewModel<Portfolio>
{
    /// <summary>
    /// Backing fields are nullable so that a missing portfolio shows as empty rather than as zero.
    /// </summary>
    [FieldDescription]
    private string _accountId;
    [FieldDescription]
    private Currencies? _currency;
    [FieldDescription]
    private decimal? _balance;
    [FieldDescription]
    private decimal? _balanceAvailable;
    [FieldDescription]
    private decimal? _balancePower;
    [FieldDescription]
    private decimal? _blockedMargin;
    [FieldDescription]
    private decimal? _leverage;
    [FieldDescription]
    private decimal? _closedPnL;
    [FieldDescription]
    private decimal? _openPnL;
    [FieldDescription]
    private decimal? _commission;

    /// <summary>
    /// The order of these assignments is the order in which PropertyChanged fires during one
    /// update.
    /// </summary>
    protected override void ApplyModel(Portfolio value)
    {
        AccountID = value?.AccountID;
        // The conditional form and the ?. form give the same result: null when value is null,
        // otherwise the portfolio's figure.
        Currency = value == null ? null : value.Currency;
        Balance = value == null ? null : value.Balance;
        BalanceAvailable = value == null ? null : value.BalanceAvailable;
        BalancePower = value?.BalancePower;
        BlockedMargin = value?.BlockedMargin;
        Leverage = value?.Leverage;
        ClosedPnL = value?.ClosedPnL;
        OpenPnL = value?.OpenPnL;
        Commission = value?.Commission;
    }

    /// <summary>
    /// Идентификатор аккаунта
    /// </summary>
    public string AccountID
    {
        get => _accountId;
        set
        {
            // Equals(object, object) treats two nulls as equal, so clearing an already empty
            // property does nothing.
            if (Equals(_accountId, value))
                return;
            _accountId = value;
            RaisePropertyChanged(nameof(AccountID));
        }
    }

    /// <summary>
    /// Валюта счета
    /// </summary>
    public Currencies? Currency
    {
        get => _currency;
        set
        {
            if (Equals(_currency, value))
                return;
            _currency = value;
            RaisePropertyChanged(nameof(Currency));
        }
    }

    /// <summary>
    /// Текущая сумма средств
    /// </summary>
    public decimal? Balance
    {
        get => _balance;
        set
        {
            // Decimal equality ignores scale, so going from 10.0 to 10.00 counts as no change and
            // the stored value keeps its old scale.
            if (Equals(_balance, value))
                return;
            _balance = value;
            RaisePropertyChanged(nameof(Balance));
        }
    }

    /// <summary>
    /// Свободные средства
    /// </summary>
    public decimal? BalanceAvailable
    {
        get => _balanceAvailable;
        set
        {
            if (Equals(_balanceAvailable, value))
                return;
            _balanceAvailable = value;
            RaisePropertyChanged(nameof(BalanceAvailable));
        }
    }

    /// <summary>
    /// Покупательская способность
    /// </summary>
    public decimal? BalancePower
    {
        get => _balancePower;
        set
        {
            if (Equals(_balancePower, value))
                return;
            _balancePower = value;
            RaisePropertyChanged(nameof(BalancePower));
        }
    }

    /// <summary>
    /// Блокированная сумма
    /// </summary>
    public decimal? BlockedMargin
    {
        get => _blockedMargin;
        set
        {
            if (Equals(_blockedMargin, value))
                return;
            _blockedMargin = value;
            RaisePropertyChanged(nameof(BlockedMargin));
        }
    }

    /// <summary>
    /// Кредитное плечо
    /// </summary>
    public decimal? Leverage
    {
        get => _leverage;
        set
        {
            // There is no range check here, so any decimal, including zero or a negative value, is
            // stored as given.
            if (Equals(_leverage, value))
                return;
            _leverage = value;
            RaisePropertyChanged(nameof(Leverage));
        }
    }

    /// <summary>
    /// Реализованный PnL
    /// </summary>
    public decimal? ClosedPnL
    {
        get => _closedPnL;
        set
        {
            if (Equals(_closedPnL, value))
                return;
            _closedPnL = value;
            RaisePropertyChanged(nameof(ClosedPnL));
        }
    }

    /// <summary>
    /// Нереализованный PnL
    /// </summary>
    public decimal? OpenPnL
    {
        get => _openPnL;
        set
        {
            // A sign change such as 5 to -5 is a different value and raises the event, and so does
            // a change from null to 0.
            if (Equals(_openPnL, value))
                return;
            _openPnL = value;
            RaisePropertyChanged(nameof(OpenPnL));
        }
    }

    /// <summary>
    /// Комиссия
    /// </summary>
    public decimal? Commission
    {
        get => _commission;
        set
        {
            if (Equals(_commission, value))
                return;
            _commission = value;
            RaisePropertyChanged(nameof(Commission));
        }
    }
}
