/*
 * Presents one delimited text row as a candle event, reading and parsing each value only when a
 * property asks for it. The constructor takes a header row, finds the position of each required
 * column by name, fails if any is absent, and remembers the largest position. SetFields then
 * supplies a data row that must reach that position; the properties index into it and convert the
 * text to numbers, dates, symbols or flags. SetFields must run before any property is read, and
 * one instance can be reused by calling SetFields for each new row.
 */
using com.dxfeed.api.candle;
using com.dxfeed.api.data;
using com.dxfeed.api.events;
using System;
using System.Collections.Generic;
using System.Globalization;
using Utils.Common;

internal sealed class CandleEvent : IDxCandle
{
    /// <summary>
    /// The current data row, set only by SetFields and null until then.
    /// </summary>
    private string[] fields;
    private int symbolIndex;
    private int timeIndex;
    private int countIndex;
    private int openIndex;
    private int highIndex;
    private int lowIndex;
    private int closeIndex;
    private int volumeIndex;
    private int bidVolumeIndex;
    private int askVolumeIndex;
    private int openInterestIndex;
    /// <summary>
    /// Largest position among the required columns; the optional flags value sits right after it.
    /// </summary>
    private int maxIndex;

    public CandleEvent(string[] fields)
    {
        if (fields == null)
        {
            throw new ArgumentNullException(StringLookup.GetString(1062881293));
        }

        // Array.IndexOf yields -1 for a name missing from the header, and the loop below turns any
        // -1 into a FormatException that names the column.
        symbolIndex = Array.IndexOf(fields, StringLookup.GetString(1062881431));
        timeIndex = Array.IndexOf(fields, StringLookup.GetString(1062881413));
        countIndex = Array.IndexOf(fields, StringLookup.GetString(1062881397));
        openIndex = Array.IndexOf(fields, StringLookup.GetString(1062881377));
        highIndex = Array.IndexOf(fields, StringLookup.GetString(1062881388));
        lowIndex = Array.IndexOf(fields, StringLookup.GetString(1062881371));
        closeIndex = Array.IndexOf(fields, StringLookup.GetString(1062881345));
        volumeIndex = Array.IndexOf(fields, StringLookup.GetString(1062881357));
        bidVolumeIndex = Array.IndexOf(fields, StringLookup.GetString(1062881342));
        askVolumeIndex = Array.IndexOf(fields, StringLookup.GetString(1062881326));
        openInterestIndex = Array.IndexOf(fields, StringLookup.GetString(1062881310));

        foreach ((string name, int index) in GetIndexes())
        {
            if (index < 0)
            {
                throw new FormatException(StringLookup.GetString(1062882296) + name + StringLookup.GetString(1062882282));
            }

            // Example: with required columns at positions 0 to 10, maxIndex ends at 10, so
            // SetFields needs at least 11 values.
            maxIndex = Math.Max(maxIndex, index);
        }
    }

    object IDxEventType.EventSymbol => EventSymbol;

    public IndexedEventSource Source => throw new NotSupportedException();

    public EventFlag EventFlags
    {
        get
        {
            // A row with nothing past the last required column has no flags. With maxIndex 10 and
            // 12 values, index 11 is searched for two looked-up markers, and each marker found
            // adds its own flag.
            if (fields.Length == maxIndex + 1)
            {
                return default;
            }

            string flagsField = fields[maxIndex + 1];
            EventFlag eventFlags = default;
            if (flagsField.Contains(StringLookup.GetString(1062882248)))
            {
                eventFlags |= EventFlag.SnapshotBegin;
            }

            if (flagsField.Contains(StringLookup.GetString(1062882237)))
            {
                eventFlags |= EventFlag.SnapshotEnd;
            }

            return eventFlags;
        }
        set => throw new NotSupportedException();
    }

    public long Index
    {
        get => throw new NotSupportedException();
    }

    /// <summary>
    /// Parsed with a looked-up exact format in invariant culture, then converted with
    /// ToUniversalTime.
    /// </summary>
    public DateTime Time => DateTime.ParseExact(this.fields[timeIndex], StringLookup.GetString(1062882192), CultureInfo.InvariantCulture).ToUniversalTime();

    public CandleSymbol EventSymbol => CandleSymbol.ValueOf(this.fields[symbolIndex]);

    public int Sequence => throw new NotSupportedException();

    public long TimeStamp => throw new NotSupportedException();

    public double Count => this.fields[countIndex].ToDoubleInvariant(NumberStyles.Float) ?? throw new FormatException();

    public double Open => this.fields[openIndex].ToDoubleInvariant(NumberStyles.Float) ?? throw new FormatException();

    public double High => this.fields[highIndex].ToDoubleInvariant(NumberStyles.Float) ?? throw new FormatException();

    public double Low => this.fields[lowIndex].ToDoubleInvariant(NumberStyles.Float) ?? throw new FormatException();

    public double Close => this.fields[closeIndex].ToDoubleInvariant(NumberStyles.Float) ?? throw new FormatException();

    public double Volume => this.fields[volumeIndex].ToDoubleInvariant(NumberStyles.Float) ?? throw new FormatException();

    public double VWAP => throw new NotSupportedException();

    public double BidVolume => this.fields[bidVolumeIndex].ToDoubleInvariant(NumberStyles.Float) ?? throw new FormatException();

    public double AskVolume => this.fields[askVolumeIndex].ToDoubleInvariant(NumberStyles.Float) ?? throw new FormatException();

    public double OpenInterest
    {
        get
        {
            // A value equal to the looked-up sentinel string reads as 0.0 instead of being parsed.
            if (this.fields[openInterestIndex] != StringLookup.GetString(1062882189))
            {
                // Unlike the other numeric fields, this parse throws its own exceptions on bad
                // text.
                return double.Parse(this.fields[openInterestIndex], CultureInfo.InvariantCulture);
            }

            return 0.0;
        }
    }

    public double ImpVolatility
    {
        get => throw new NotSupportedException();
    }

    public void SetFields(string[] fields)
    {
        if (fields == null)
        {
            throw new ArgumentNullException(StringLookup.GetString(1062882171));
        }

        // Checking the length once here means every property can index the row without its own
        // bounds check. A row of exactly maxIndex + 1 values is accepted and has no flags.
        if (fields.Length <= this.maxIndex)
        {
            throw new FormatException($"{StringLookup.GetString(1062882150)}{this.maxIndex}{StringLookup.GetString(1062882143)}");
        }

        // Only the array reference is kept, so later changes to the caller's array show through
        // the properties.
        this.fields = fields;
    }

    public object Clone()
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Pairs each column name with its found position, using the same lookup ids as the
    /// constructor, so a new column must be added in both places.
    /// </summary>
    private IEnumerable<(string Name, int Index)> GetIndexes()
    {
        yield return (StringLookup.GetString(1062881431), this.symbolIndex);
        yield return (StringLookup.GetString(1062881413), this.timeIndex);
        yield return (StringLookup.GetString(1062881397), this.countIndex);
        yield return (StringLookup.GetString(1062881377), this.openIndex);
        yield return (StringLookup.GetString(1062881388), this.highIndex);
        yield return (StringLookup.GetString(1062881371), this.lowIndex);
        yield return (StringLookup.GetString(1062881345), this.closeIndex);
        yield return (StringLookup.GetString(1062881357), this.volumeIndex);
        yield return (StringLookup.GetString(1062881342), this.bidVolumeIndex);
        yield return (StringLookup.GetString(1062881326), this.askVolumeIndex);
        yield return (StringLookup.GetString(1062881310), this.openInterestIndex);
    }
}
