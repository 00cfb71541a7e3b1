/*
 * Tracks a nullable price, its display text and Delta, the change from the previous price.
 * SetValue takes a price directly, while Apply converts a tick value through an InstrumentFeed;
 * both go through UpdateValue and then refresh the text, using the not-available string when there
 * is no text.
 */
using System;
using BRARIVIA.Localization;
using Utils.Common;

internal sealed class DeltaValue : IComparable, IComparable<DeltaValue>
{
    public DeltaValue()
    {
    }

    public DeltaValue(DeltaValue source)
    {
        SetDeltaEnabled(source.IsDeltaEnabled());
        Value = source.Value;
        Delta = source.Delta;
        SetDisplayText(source.GetDisplayText());
        time = source.time;
    }

    private static readonly string UnknownPriceString = Strings.NotAvailableValue;

    public bool IsDeltaEnabled() => IsUnknown;

    public void SetDeltaEnabled(bool value) => IsUnknown = value;

    public decimal? Value { get; set; }

    public string GetDisplayText() => FormattedValue;

    public void SetDisplayText(string value) => FormattedValue = value;

    public decimal? Delta { get; set; }

    public void SetValue(decimal? newValue)
    {
        UpdateValue(newValue);
        SetDisplayText(newValue?.ToInvariantString() ?? UnknownPriceString);
    }

    public void Apply(InstrumentFeed instrument, int? t)
    {
        if (instrument == null)
            throw new ArgumentNullException(nameof(instrument));

        // Repeating the same tick value, including null twice, skips conversion and keeps the
        // current text.
        if (time == t)
            return;

        var price = instrument.TicksToPrice(t);
        time = t;
        UpdateValue(price);
        SetDisplayText(instrument.FormatPrice(Value) ?? UnknownPriceString);
    }

    private bool IsUnknown = true;
    private string FormattedValue = UnknownPriceString;
    private int? time = default;

    private void UpdateValue(decimal? newValue)
    {
        // An unchanged value leaves Delta and the flag as they were.
        if (newValue == Value)
            return;

        var oldValue = Value;
        Value = newValue;
        // The flag starts true, so the first change sets no Delta; later changes store new minus
        // old, with a null old counted as 0, e.g. 5 to 7 gives 2.
        if (!IsDeltaEnabled())
            Delta = Value - oldValue.GetValueOrDefault();
        SetDeltaEnabled(false);
    }

    int IComparable.CompareTo(object? obj) => CompareTo(obj as DeltaValue);

    public int CompareTo(DeltaValue? other)
    {
        if (ReferenceEquals(this, other))
            return 0;
        if (other is null)
            return 1;
        var value = Value;
        // A null own Value compares equal to anything.
        return value is null ? 0 : value.Value.CompareTo(other.Value);
    }
}
