/*
 * Editor row for one amount in a given currency. Setting Volume rebuilds Value as Money in that
 * currency and then tries a session-based currency conversion. That conversion runs only when
 * IsSupportConvertCurrency is on and a Security is set. BeginEdit snapshots Volume and CancelEdit
 * restores it, which reruns the same rebuild. CommitEdit only ends editing.
 */
#nullable enable
using ChartPanels;
using DevExpress.Mvvm;
using BRARIVIA.Docking.Behaviors.Keys;

internal sealed class VolumeEditorViewModel : ViewModelBase
{
    private readonly IDataFeedSession _session;
    private decimal? _amount;
    private Money _value;
    private Money? _convertedValue;
    private HotKeyData? _hotKey;
    private bool _isSelected;
    private bool _isEdit;
    private decimal? _oldAmount;
    private bool _supportConvertCurrency;
    private OBVENO.DataFeedsCore.Security? _security;
    private CurrencyInfo _currency = null!;

    public VolumeEditorViewModel(IDataFeedSession session, CurrencyInfo currency)
    {
        _session = session;
        Currency = currency;
        // GroupName is fixed here, so assigning Currency later leaves the group label on the
        // original currency.
        GroupName = BRARIVIA.Localization.Strings.Amount + " " + currency.Currency;
    }
    public CurrencyInfo Currency
    {
        get => _currency;
        set => _currency = value;
    }
    public decimal? Volume
    {
        get => _amount;
        // The callback runs only when the amount actually changes, so Value and ConvertedValue
        // follow every distinct Volume.
        set => SetValue(ref _amount, value, ()
                                                       =>
                                                   {
                                                       // A null volume becomes zero, for example Volume =
                                                       // null gives Money(Currency, 0).
                                                       Value = new Money(Currency, value ?? 0);
                                                       UpdateConvertedValue();
                                                   });
    }

    public string GroupName { get; }

    /// <summary>
    /// The row editor's numeric mask and spin step follow the row's currency.
    /// </summary>
    public string Mask => Currency.EditFormat;

    public decimal SpinEditStepValue => Currency.Step;

    public Money Value
    {
        get => _value;
        set => SetValue(ref _value, value);
    }

    public Money? ConvertedValue
    {
        get => _convertedValue;
        set => SetValue(ref _convertedValue, value);
    }

    public HotKeyData? HotKey
    {
        get => _hotKey;
        set => SetValue(ref _hotKey, value);
    }

    public bool IsSelected
    {
        get => _isSelected;
        set => SetValue(ref _isSelected, value);
    }

    public bool IsEdit
    {
        get => _isEdit;
        set => SetValue(ref _isEdit, value);
    }

    public bool IsSupportConvertCurrency
    {
        get => _supportConvertCurrency;
        // Switching conversion on converts the current Value at once; switching it off leaves the
        // last ConvertedValue in place.
        set => SetValue(ref _supportConvertCurrency, value, () => UpdateConvertedValue());
    }

    public OBVENO.DataFeedsCore.Security? Security
    {
        get => _security;
        set => SetValue(ref _security, value);
    }

    public void UpdateConvertedValue()
    {
        if (IsSupportConvertCurrency && Security is {} security)
        {
            // If conversion fails, ConvertedValue keeps its previous result rather than being
            // cleared.
            if (ContractExtensions.TryConvertCurrency(_session, security, Value, out var newValue))
                ConvertedValue = newValue;
        }
    }

    public void BeginEdit()
    {
        IsEdit = true;
        _oldAmount = Volume;
    }

    public void CommitEdit()
    {
        IsEdit = false;
    }

    public void CancelEdit()
    {
        IsEdit = false;
        // Without a prior BeginEdit the snapshot is null, so cancelling sets Volume to null and
        // Value to zero.
        Volume = _oldAmount;
    }
}
