/// <summary>
/// Editable view model that mirrors one EquityValue: its time, total equity and equity. ApplyModel
/// copies the model through the property setters, so each setter decides whether a change
/// notification fires.
/// </summary>
[ClassFeature]
internal sealed class EquityValueViewModel : EditableViewModel<OBVENO.DataFeedsCore.Statistics.EquityValue>
{
    [FieldDescription]
    private System.DateTime time;
    [FieldDescription]
    private decimal totalEquity;
    [FieldDescription]
    private decimal equity;

    /// <summary>
    /// Assigning through the properties, not the fields, means reapplying an unchanged model raises
    /// no PropertyChanged at all.
    /// </summary>
    protected override void ApplyModel(OBVENO.DataFeedsCore.Statistics.EquityValue model)
    {
        Time = model.Time;
        TotalEquity = model.TotalEquity;
        Equity = model.Equity;
    }

    public System.DateTime Time
    {
        get
        {
            return time;
        }
        set
        {
            // Equal values return early, so bindings are notified only on a real change.
            if (System.Collections.Generic.EqualityComparer<System.DateTime>.Default.Equals(time, value))
            {
                return;
            }
            time = value;
            base.RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805382146));
        }
    }

    public decimal TotalEquity
    {
        get
        {
            return totalEquity;
        }
        set
        {
            // Decimal equality compares numeric value, so setting 1.00m over 1.0m counts as equal.
            // No event fires, and the field keeps the old scale.
            if (System.Collections.Generic.EqualityComparer<decimal>.Default.Equals(totalEquity, value))
            {
                return;
            }
            totalEquity = value;
            base.RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805257237));
        }
    }

    public decimal Equity
    {
        get
        {
            return equity;
        }
        set
        {
            // Same rule as TotalEquity: numerically equal values are ignored.
            if (System.Collections.Generic.EqualityComparer<decimal>.Default.Equals(equity, value))
            {
                return;
            }
            equity = value;
            base.RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805257451));
        }
    }
}
