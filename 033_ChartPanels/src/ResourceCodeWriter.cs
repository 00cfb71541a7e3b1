/*
 * Writes a text log of events to a stream: WriteDocument writes a header once, LoadFromDictionary
 * then adds one comma-separated line per record, and Dispose ends the log with a separator line.
 * Column order comes from the integer values in the properties dictionary, and both the header
 * columns and each record's values are sorted by those numbers. Text is passed through a
 * regex-based escape before it is wrapped in double quotes. The startLogWritten and disposed flags
 * set the order of calls: records need the header first, and nothing may be written after Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

using BRARIVIA.Rendering.Common;

using Utils.Common.Logging;

/// <summary>
/// Class allows writting log in json format.
/// </summary>
internal sealed class ResourceCodeWriter : IConfigLoader, IDisposable
{
    #region Fields

    private readonly Stream baseStream;
    /// <summary>
    /// Maps each column name to its sort position and is kept by reference, so the live dictionary
    /// decides the ordering.
    /// </summary>
    private readonly IDictionary<string, int> properties;
    private readonly int eventIdentifier;
    private readonly string eventName;
    private readonly Action onDisposed;

    /// <summary>
    /// Matches a double-quoted run followed by a colon and whitespace, or a double quote followed
    /// by one of the StringBuilderExtensions NewLine, Return or Tab values; CheckCorridor replaces
    /// each match.
    /// </summary>
    private readonly Regex corridor;

    private readonly string[] keys;

    // Indicates that log start has been written.
    private int startLogWritten;

    // 1 indicates that dispose method has been called.
    private int disposed;

    #endregion

    #region Constructors
    
    public ResourceCodeWriter(Stream baseStream, IDictionary<string, int> properties, int eventIdentifier,
        string eventName)
    {
        if (baseStream is null)
        {
            throw new ArgumentNullException(nameof(baseStream));
        }

        if (properties is null)
        {
            throw new ArgumentNullException(nameof(properties));
        }

        if (eventName is null)
        {
            throw new ArgumentNullException(nameof(eventName));
        }
        
        this.baseStream = baseStream;
        this.properties = properties;
        this.eventIdentifier = eventIdentifier;
        this.eventName = eventName;

        // A snapshot returned by GetKeys; keys added to properties later do not appear in it.
        this.keys = properties.Keys.ToArray();

        this.corridor = new Regex("([\"]).*?\\1\\s*:\\s|[\"](" + StringBuilderExtensions.NewLine +
                            "|" + StringBuilderExtensions.Return + "|" + StringBuilderExtensions.Tab + ")"
            , RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
    }

    /// <summary>
    /// Makes the same checks as the four-argument constructor but also requires onDisposed; the
    /// other constructor leaves it null, and Dispose then skips the callback.
    /// </summary>
    public ResourceCodeWriter(Stream baseStream, IDictionary<string, int> properties, int eventIdentifier,
        string eventName, Action onDisposed) : this(baseStream, properties, eventIdentifier, eventName)
    {
        if (onDisposed is null)
        {
            throw new ArgumentNullException(nameof(onDisposed));
        }

        this.onDisposed = onDisposed;
    }
    #endregion

    #region Methods

    /// <summary>
    /// Writes to stream event header.
    /// </summary>
    /// <remarks>
    /// If header has been written, does nothing
    /// </remarks>
    public bool WriteDocument()
    {
        // check if object has been disposed.
        if (this.disposed > 0)
        {
            throw new ObjectDisposedException("Object already has been disposed.");
        }

        // Failures inside this block, such as stream write, escape or ordering errors, are logged
        // and reported as false; only the disposed check throws.
        try
        {
            // log should be written only once.
            if (this.startLogWritten > 0)
            {
                return false;
            }

            var builder = new StringBuilder();
            // For id 7 and name Tick the header starts with the lines *** Event ID: "7" and ***
            // Event: "Tick".
            builder.AppendLine($@"*** Event ID: ""{this.eventIdentifier}""");
            builder.AppendLine($@"*** Event: ""{this.CheckCorridor(this.eventName)}""");

            // With no properties nothing is written and startLogWritten stays 0, so a later
            // LoadFromDictionary throws NotStartedException.
            if (this.properties.Count is 0)
            {
                return false;
            }

            // Columns are listed in ascending order of their position values, e.g. {Price:1,
            // Time:0} gives "Time","Price".
            var columns = this.properties
                .OrderBy(p => p.Value)
                .Select(p => p.Key);

            builder.AppendLine($"*** Columns: {this.CreateLogStruct(columns)}")
                .AppendLine("***");

            // Header lines already end with line breaks, so none is added; if the stream can't be
            // written the flag stays unset and a later call may try again.
            if (!this.WriteBlock(builder.ToString(), false))
            {
                return false;
            }

            // log has been written
            Interlocked.CompareExchange(ref this.startLogWritten, 1, 0);
        }
        catch (Exception ex)
        {
            LoggerHelper.LogError(this, "Exception has been thrown.", ex, true);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Writes block to the stream.
    /// </summary>
    /// <param name="block"></param>
    /// <param name="onNewLine">Indicates if print to new line after writing</param>
    private bool WriteBlock(string block, bool onNewLine)
    {
        // A stream that can't be written is reported as false instead of throwing.
        if (!this.baseStream.CanWrite)
        {
            return false;
        }
        
        // GetBytes adds no byte order mark, and the stream is not flushed here.
        var data = Encoding.UTF8.GetBytes(onNewLine ? block + Environment.NewLine : block);
        this.baseStream.Write(data, 0, data.Length);
        return true;
    }

    /// <summary>
    /// Escapes the matched control sequences of the value.
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    private string CheckCorridor(string value)
    {
        // Null, empty and whitespace-only values are returned unchanged.
        if (string.IsNullOrWhiteSpace(value))
        {
            return value;
        }

        // Each match is replaced by its mapped text, and any match not listed becomes empty, e.g.
        // a "a": prefix inside a value is removed.
        return this.corridor.Replace(value, match => match.Value switch
        {
            "\": " => string.Empty,
            "\"\n" => "\\u000a",
            "\"\r" => "\\u000d",
            "\"\t" => "\\u0009",
            "\n" => "\\n",
            "\r" => "\\r",
            "\t" => "\\t",
            "\\n" => "\\u000a",
            "\\r" => "\\u000d",
            "\\t" => "\\u0009",
            _ => string.Empty
        });
    }

    private string CreateLogStruct(IEnumerable<string> values)
    {
        var sep = @",";
        // Values are joined with commas and no trailing separator.
        return string.Join(sep, values.Select(this.OnLogStructCreation));
    }

    public string[] GetKeys() => this.keys;

    public bool LoadFromDictionary(IDictionary<string, string> record)
    {
        if (record is null)
        {
            throw new ArgumentNullException(nameof(record));
        }

        // check first if object has been disposed.
        if (this.disposed > 0)
        {
            throw new ObjectDisposedException("Object already has been disposed.");
        }
        
        // Requires a successful WriteDocument first, so the header comes before any record.
        if (this.startLogWritten is 0)
        {
            throw new NotStartedException("Log structure has not been registered");
        }


        // Sorting by each key's position lines the values up with the header columns. A key
        // missing from properties throws WrappedMessageException once CreateLogStruct enumerates
        // the sequence. Example: {Price:"5", Time:"t"} with Time=0 and Price=1 writes "t","5" and
        // a line break.
        var order = record.OrderBy(OnRecordItemSort)
            .Select(it => it.Value);
        var value = this.CreateLogStruct(order);

        return this.WriteBlock(value, true);
    }

    public void Dispose()
    {
        // check for dispose.
        if (Interlocked.CompareExchange(ref this.disposed, 1, 0) > 0)
        {
            return;
        }

        // The closing separator is written only after a header, with no trailing line break;
        // Dispose neither flushes nor closes the base stream.
        if (this.startLogWritten > 0)
        {
            // write line ================================================= etc.
            this.WriteBlock(@"===========================================================================================", false);
        }
        // invoke action if prestente
        this.onDisposed?.Invoke();
    }
    #endregion

    #region Handlers
    private string OnLogStructCreation(string value)
    {
        // Null gives an empty field without quotes, unlike an empty string, which gives "".
        return value is null
            ? string.Empty
            : @"""" + this.CheckCorridor(value) + @"""";
    }

    private int OnRecordItemSort(KeyValuePair<string, string> pair)
    {
        return this.properties.TryGetValue(pair.Key, out var i)
            ? i
            : throw new WrappedMessageException(pair.Key);
    }
    #endregion
}
