/*
 * Holds the data for one marker placed on a chart: caption, layout, key, instrument, time, message
 * text and colors. An action and a highlight flag are kept alongside through get/set method pairs.
 * The eight plain properties carry the Mapping attribute; the callback and highlight flag do not.
 */
using BRARIVIA.Attributes;
using System;
using System.Windows.Media;

public sealed class ChartMarker
{
    private string caption;
    private string layoutId;
    private string key;
    private string instrument;
    private DateTime time;
    private string message;
    private Color background;
    private Color foreground;
    private Action callback;
    private bool isHighlighted;

    /// <summary>
    /// New markers start gray on transparent with an empty key, instrument and message, while
    /// Caption and LayoutId stay null and Time is DateTime.MinValue.
    /// </summary>
    public ChartMarker()
    {
        Foreground = Colors.Gray;
        Background = Colors.Transparent;
        Key = string.Empty;
        Instrument = string.Empty;
        Message = string.Empty;
    }

    [Mapping]
    public string Caption
    {
        get => caption;
        set => caption = value;
    }

    [Mapping]
    public string LayoutId
    {
        get => layoutId;
        set => layoutId = value;
    }

    [Mapping]
    public string Key
    {
        get => key;
        set => key = value;
    }

    [Mapping]
    public string Instrument
    {
        get => instrument;
        set => instrument = value;
    }

    [Mapping]
    public DateTime Time
    {
        get => time;
        set => time = value;
    }

    [Mapping]
    public string Message
    {
        get => message;
        set => message = value;
    }

    [Mapping]
    public Color Background
    {
        get => background;
        set => background = value;
    }

    [Mapping]
    public Color Foreground
    {
        get => foreground;
        set => foreground = value;
    }

    public Action GetCallback()
    {
        return callback;
    }

    public void SetCallback(Action value)
    {
        callback = value;
    }

    public bool GetIsHighlighted()
    {
        return isHighlighted;
    }

    public void SetIsHighlighted(bool value)
    {
        isHighlighted = value;
    }

    /// <summary>
    /// Time uses the current culture's short general date/time pattern "g", followed by the
    /// instrument and the message.
    /// </summary>
    public override string ToString()
    {
        return $"{Time:g}, {Instrument}: {Message}";
    }
}
