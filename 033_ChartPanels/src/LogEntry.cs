/*
 * Editable view model of one log record. ApplyModel copies a LoggerItem into six notifying
 * properties, and each setter raises PropertyChanged only when its value actually changes.
 */
using System;
using System.Collections.Generic;
using Utils.Common.Logging;

#nullable enable

/// <summary>
/// Implements a log instance.
/// </summary>
[ClassFeature]
internal sealed class LogEntry : EditableViewModel<LoggerItem>
{
    /// <summary>
    /// Each backing field is written only by its property setter, and ApplyModel also goes through
    /// those setters, so every change is announced.
    /// </summary>
    [FieldDescription]
    private DateTime _time;
    [FieldDescription]
    private LoggingLevel _logLevel;
    [FieldDescription]
    private string? _source;
    [FieldDescription]
    private string? _message;
    [FieldDescription]
    private Exception? _exception;
    [FieldDescription]
    private bool _isVisible;

    /// <inheritdoc/>
    protected override void ApplyModel(LoggerItem? item)
    {
        // A null item resets the entry to defaults: current local time, Info level, no source,
        // message or exception, and visible.
        Time = item?.Time ?? DateTime.Now;
        LogLevel = item?.LogLevel ?? LoggingLevel.Info;
        Source = item?.Source;
        Message = item?.Message;
        Exception = item?.Exception;
        IsVisible = item?.IsVisible ?? true;
    }

    /// <summary>
    /// Gets or sets the time.
    /// </summary>
    public DateTime Time
    {
        get
        {
            return _time;
        }
        set
        {
            // DateTime equality compares ticks only, so two values that differ just in Kind count
            // as equal and raise nothing.
            if (EqualityComparer<DateTime>.Default.Equals(_time, value))
            {
                return;
            }

            _time = value;
            RaisePropertyChanged(nameof(Time));
        }
    }

    /// <summary>
    /// Gets or sets the log level.
    /// </summary>
    public LoggingLevel LogLevel
    {
        get
        {
            return _logLevel;
        }
        set
        {
            if (EqualityComparer<LoggingLevel>.Default.Equals(_logLevel, value))
            {
                return;
            }

            _logLevel = value;
            RaisePropertyChanged(nameof(LogLevel));
        }
    }

    /// <summary>
    /// Gets or sets the source.
    /// </summary>
    public string? Source
    {
        get
        {
            return _source;
        }
        set
        {
            // Two nulls are equal, so clearing a source that is already empty raises no
            // notification.
            if (EqualityComparer<string>.Default.Equals(_source, value))
            {
                return;
            }

            _source = value;
            RaisePropertyChanged(nameof(Source));
        }
    }

    /// <summary>
    /// Gets or sets the message.
    /// </summary>
    public string? Message
    {
        get
        {
            return _message;
        }
        set
        {
            // Strings compare ordinally and case-sensitively, so a message that differs only by
            // case still notifies.
            if (EqualityComparer<string>.Default.Equals(_message, value))
            {
                return;
            }

            _message = value;
            RaisePropertyChanged(nameof(Message));
        }
    }

    /// <summary>
    /// Gets or sets the exception.
    /// </summary>
    public Exception? Exception
    {
        get
        {
            return _exception;
        }
        set
        {
            // Exception does not override Equals, so this is a reference check: a different
            // exception object carrying the same message still notifies.
            if (EqualityComparer<Exception>.Default.Equals(_exception, value))
            {
                return;
            }
            _exception = value;
            RaisePropertyChanged(nameof(Exception));
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether item visible.
    /// </summary>
    public bool IsVisible
    {
        get
        {
            return _isVisible;
        }
        set
        {
            if (EqualityComparer<bool>.Default.Equals(_isVisible, value))
            {
                return;
            }

            // The field is updated before the notification, so listeners that read IsVisible see
            // the new value.
            _isVisible = value;
            RaisePropertyChanged(nameof(IsVisible));
        }
    }
}
