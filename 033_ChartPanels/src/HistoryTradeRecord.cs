/*
 * Wraps a HistoryMyTrade as a bindable record. ApplyModel copies each value of the model through
 * the public properties. Each setter stores the new value and raises a change notification only
 * when it differs from the stored one. Passing null to ApplyModel resets the record to default
 * values instead of throwing, and handlers then see one notification for each field that actually
 * changed.
 */
using OBVENO.DataFeedsCore;
using System;
using System.Collections.Generic;

[ClassFeature]
internal sealed class HistoryTradeRecord : EditableViewModel<HistoryMyTrade>
{
    [FieldDescription]
    private long _id;

    [FieldDescription]
    private string _accountId;

    [FieldDescription]
    private string _securityCode;

    [FieldDescription]
    private string _securityId;

    [FieldDescription]
    private decimal _closePrice;

    [FieldDescription]
    private decimal _closeVolume;

    [FieldDescription]
    private DateTime _closeTime;

    [FieldDescription]
    private decimal _openVolume;

    [FieldDescription]
    private decimal _openPrice;

    [FieldDescription]
    private DateTime _openTime;

    [FieldDescription]
    private string _comment;

    [FieldDescription]
    private decimal? _commission;

    [FieldDescription]
    private decimal _pnl;

    [FieldDescription]
    private decimal _pricePnl;

    [FieldDescription]
    private decimal _ticksPnl;

    /// <summary>
    /// Assigns through the properties rather than the fields, so every value that differs raises
    /// its own notification, in the order the assignments are written here.
    /// </summary>
    protected override void ApplyModel(HistoryMyTrade trade)
    {
        // With a null trade, AccountID, SecurityCode and SecurityId become null while Comment
        // becomes an empty string; numbers fall back to zero and times to DateTime.MinValue.
        AccountID = trade?.AccountID;
        ClosePrice = trade?.ClosePrice ?? decimal.Zero;
        CloseVolume = trade?.CloseVolume ?? decimal.Zero;
        CloseTime = trade?.CloseTime ?? DateTime.MinValue;
        OpenPrice = trade?.OpenPrice ?? decimal.Zero;
        OpenVolume = trade?.OpenVolume ?? decimal.Zero;
        OpenTime = trade?.OpenTime ?? DateTime.MinValue;
        Comment = trade?.Comment ?? string.Empty;
        // Commission is nullable, but the ?? decimal.Zero fallback means this assignment never
        // stores null, so an absent value and a zero commission look the same afterwards.
        Commission = trade?.Commission ?? decimal.Zero;
        SecurityCode = trade?.SecurityCode;
        PnL = trade?.PnL ?? decimal.Zero;
        PricePnL = trade?.PricePnL ?? decimal.Zero;
        // The 0L fallback is the only way Id changes for a null trade, so an id of 0 after this
        // call cannot be told apart from a trade whose id is really 0.
        Id = trade?.Id ?? 0L;
        SecurityId = trade?.SecurityId;
        TicksPnL = trade?.TicksPnL ?? decimal.Zero;
    }

    public long Id
    {
        get { return _id; }
        set
        {
            // Returning early on an equal value means assigning the same id twice raises only one
            // notification, and repeated ApplyModel calls with an unchanged trade raise none.
            if (EqualityComparer<long>.Default.Equals(_id, value))
                return;

            // The field is written before RaisePropertyChanged so that a handler reading Id inside
            // the notification already sees the new value.
            _id = value;
            RaisePropertyChanged(nameof(Id));
        }
    }

    public string AccountID
    {
        get { return _accountId; }
        set
        {
            // EqualityComparer<string>.Default compares ordinally and case-sensitively, so
            // changing "abc" to "ABC" counts as a change, while null to null does not.
            if (EqualityComparer<string>.Default.Equals(_accountId, value))
                return;

            _accountId = value;
            RaisePropertyChanged(nameof(AccountID));
        }
    }

    public string SecurityCode
    {
        get { return _securityCode; }
        set
        {
            if (EqualityComparer<string>.Default.Equals(_securityCode, value))
                return;

            _securityCode = value;
            RaisePropertyChanged(nameof(SecurityCode));
        }
    }

    public string SecurityId
    {
        get { return _securityId; }
        set
        {
            if (EqualityComparer<string>.Default.Equals(_securityId, value))
                return;

            _securityId = value;
            RaisePropertyChanged(nameof(SecurityId));
        }
    }

    public decimal ClosePrice
    {
        get { return _closePrice; }
        set
        {
            // Decimal equality ignores scale: replacing 1.0m with 1.00m compares equal, so the new
            // scale is not stored and no notification is raised.
            if (EqualityComparer<decimal>.Default.Equals(_closePrice, value))
                return;

            _closePrice = value;
            RaisePropertyChanged(nameof(ClosePrice));
        }
    }

    public decimal CloseVolume
    {
        get { return _closeVolume; }
        set
        {
            if (EqualityComparer<decimal>.Default.Equals(_closeVolume, value))
                return;

            _closeVolume = value;
            RaisePropertyChanged(nameof(CloseVolume));
        }
    }

    public DateTime CloseTime
    {
        get { return _closeTime; }
        set
        {
            // DateTime equality compares ticks only, so a value that differs only in Kind, such as
            // Utc against Local with the same ticks, is treated as unchanged and not stored.
            if (EqualityComparer<DateTime>.Default.Equals(_closeTime, value))
                return;

            _closeTime = value;
            RaisePropertyChanged(nameof(CloseTime));
        }
    }

    public decimal OpenVolume
    {
        get { return _openVolume; }
        set
        {
            if (EqualityComparer<decimal>.Default.Equals(_openVolume, value))
                return;

            _openVolume = value;
            RaisePropertyChanged(nameof(OpenVolume));
        }
    }

    public decimal OpenPrice
    {
        get { return _openPrice; }
        set
        {
            if (EqualityComparer<decimal>.Default.Equals(_openPrice, value))
                return;

            _openPrice = value;
            RaisePropertyChanged(nameof(OpenPrice));
        }
    }

    public DateTime OpenTime
    {
        get { return _openTime; }
        set
        {
            if (EqualityComparer<DateTime>.Default.Equals(_openTime, value))
                return;

            _openTime = value;
            RaisePropertyChanged(nameof(OpenTime));
        }
    }

    public string Comment
    {
        get { return _comment; }
        set
        {
            // Direct assignment can store null even though ApplyModel maps null to an empty
            // string; going from null to "" counts as a change and raises a notification.
            if (EqualityComparer<string>.Default.Equals(_comment, value))
                return;

            _comment = value;
            RaisePropertyChanged(nameof(Comment));
        }
    }

    public decimal? Commission
    {
        get { return _commission; }
        set
        {
            // The nullable comparison treats null to 0 as a change and null to null as no change.
            if (EqualityComparer<decimal?>.Default.Equals(_commission, value))
                return;

            _commission = value;
            RaisePropertyChanged(nameof(Commission));
        }
    }

    public decimal PnL
    {
        get { return _pnl; }
        set
        {
            if (EqualityComparer<decimal>.Default.Equals(_pnl, value))
                return;

            _pnl = value;
            RaisePropertyChanged(nameof(PnL));
        }
    }

    public decimal PricePnL
    {
        get { return _pricePnl; }
        set
        {
            if (EqualityComparer<decimal>.Default.Equals(_pricePnl, value))
                return;

            _pricePnl = value;
            RaisePropertyChanged(nameof(PricePnL));
        }
    }

    public decimal TicksPnL
    {
        get { return _ticksPnl; }
        set
        {
            // Like the other setters, this keeps no link to PnL or PricePnL; each of the three
            // values is stored as given, with no recalculation.
            if (EqualityComparer<decimal>.Default.Equals(_ticksPnl, value))
                return;

            _ticksPnl = value;
            RaisePropertyChanged(nameof(TicksPnL));
        }
    }
}
