/*
 * Parses a line-based text format from a stream: header lines of the form Name: "value", ending at
 * a line named Data, then one row of comma-separated quoted fields per line. ReadHeader must run
 * first: it lazily creates the StreamReader, collects the Key, Length and Headers entries,
 * validates them and opens the data section. TryGetStatus then reads one row per call and wraps it
 * in a ParsedRecord that looks fields up by header name. The getters and the IsEmpty and
 * IsEndOfData flags share state with both methods, and Dispose closes the reader and fires the
 * optional callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Utils.Common;

/// <summary>
/// CSV File Reader
/// </summary>
internal sealed partial class RecordReader : IStatusSource, IDisposable
{
    /// <summary>
    /// Closed along with the StreamReader once the reader has been created over it.
    /// </summary>
    private readonly Stream stream;
    private readonly Action? onDataLoaded;
    private StreamReader? reader;
    private bool readerInitialized;
    /// <summary>
    /// Lock object that LazyInitializer allocates on first use; readerInitialized is the flag it
    /// sets once the reader exists.
    /// </summary>
    private object? readerLock;
    /// <summary>
    /// Set only when ReadHeader meets the Data line; TryGetStatus reads no rows while it is false.
    /// </summary>
    private bool dataSectionReached;
    /// <summary>
    /// Counts only non-blank lines read so far, and is reported in every ImportException.
    /// </summary>
    private int lineNumber;
    private int length;
    private string[] headers;
    private bool isEmpty;
    private bool isEndOfData;
    private string key;

    public RecordReader(Stream csvFile)
    {
        if (csvFile == null)
            throw new ArgumentNullException(nameof (csvFile));
        
        stream = csvFile;
        // These defaults keep the getters usable before ReadHeader: no key or headers, and the
        // reader counts as empty with no data left.
        SetKey(string.Empty);
        SetIsEmpty(true);
        SetIsEndOfData(true);
        SetHeaders(Array.Empty<string>());
    }
    
    public RecordReader(Stream csvFile, Action dataLoading)
        : this(csvFile)
    {
        if (dataLoading == null)
            throw new ArgumentNullException(nameof (dataLoading));
        
        // Invoked from Dispose, not as rows are read.
        onDataLoaded = dataLoading;
    }
    
    /// <summary>
    /// Reads the header of the csv file.
    /// </summary>
    public void ReadHeader()
    {
        // Only the first call parses; later calls, even after a failed parse, return at once
        // because the reader already exists.
        if (readerInitialized)
            return;
        
        reader = LazyInitializer.EnsureInitialized(ref reader, ref readerInitialized, ref readerLock, CreateReader);
        // An empty stream is not an error: IsEmpty stays true and key, length and headers keep
        // their defaults.
        if (reader.EndOfStream)
        {
            SetIsEmpty(true);
            return;
        }

        int? parsedLength = null;
        string? keyName = null;
        string[]? headerNames = null;
        string? csvRow = string.Empty;
        
        // The loop ends at the Data line, at end of stream, or when a line's name cannot be read,
        // and names it does not know are skipped. For the line Length: "12" the name is Length and
        // the rest splits to the single value 12.
        while (!dataSectionReached && TryReadLine(out csvRow) && !csvRow.IsNullOrWhiteSpace())
        {
            int offset = 0;
            if (!TryReadName(csvRow, out var token, ref offset))
                break;
            
            switch (token)
            {
                case "Key":
                {
                    // An entry is kept only if it holds exactly one quoted value; a malformed
                    // entry leaves the earlier value, and a repeated valid one overwrites it.
                    if (Split(csvRow.Substring(offset), out var values) && values.Length == 1)
                    {
                        keyName = values[0];
                        break;
                    }
                    break;
                }
                case "Length":
                {
                    if (Split(csvRow.Substring(offset), out var values) && values.Length == 1)
                    {
                        int result;
                        // A value that is not an integer, e.g. "abc", resets the length to null
                        // and leads to the exception below.
                        parsedLength = int.TryParse(values[0], out result) ? result : null;
                        break;
                    }
                    break;
                }
                case "Headers":
                {
                    if (Split(csvRow.Substring(offset), out var values) && values.Length != 0)
                    {
                        headerNames = values;
                        break;
                    }
                    break;
                }
                case "Data":
                {
                    dataSectionReached = true;
                    SetIsEmpty(false);
                    break;
                }
            }
        }
        
        // The checks run in this order, so a file missing several entries reports only the first;
        // the key error uses GetKey, which is still empty here.
        if (keyName.IsNullOrWhiteSpace())
            throw new ImportException("Error reading the key field!", GetKey(), csvRow, lineNumber, 0L);
        
        if (!parsedLength.HasValue)
            throw new ImportException("Error reading the Count field!", keyName, csvRow, lineNumber, 0L);
        
        if (headerNames == null)
            throw new ImportException("Error reading the name of fields!", keyName, csvRow, lineNumber, 0L);
        
        // Reached when the loop stopped on an unreadable name before both the Data line and end of
        // stream. A file that ends after a complete header with no Data line passes, but stays
        // empty and yields no rows.
        if (!reader.EndOfStream && !dataSectionReached)
            throw new ImportException("Error reading the character of file!", keyName, csvRow, lineNumber, 0L);
        
        SetLength(parsedLength.Value);
        SetKey(keyName);
        SetHeaders(headerNames);
        // True here when the Data line was the last line, so no rows follow.
        SetIsEndOfData(reader.EndOfStream);
    }
    
    private bool TryReadLine(out string? result)
    {
        // Before ReadHeader creates the reader there is nothing to read.
        if (!readerInitialized)
        {
            result = null;
            return false;
        }
        
        // Blank or whitespace-only lines are skipped, so callers never receive them.
        do
        {
            result = reader!.ReadLine();
        } while (result != null && result.IsNullOrWhiteSpace());
        
        // Updated after every read, so it turns true as soon as the last line is consumed, even
        // though that line is still returned.
        SetIsEndOfData(reader.EndOfStream);
        
        if (result == null)
            return false;
        
        lineNumber++;
        return true;
    }
    
    /// <summary>
    /// Reads the name token of a csv row.
    /// </summary>
    private bool TryReadName(string csvRow, out string parsed, ref int offset)
    {
        string str = string.Empty;
        
        while (offset < csvRow.Length)
        {
            char c = csvRow[offset];
            switch (NextToken(csvRow, ref offset, true))
            {
                case TokenKind.End:
                case TokenKind.Colon:
                    offset++;
                    parsed = str;
                    return true;
                case TokenKind.Other:
                    // c was taken before NextToken skipped whitespace, so a space before or inside
                    // the name fails here, while spaces between the name and the colon are passed
                    // over.
                    if (!char.IsLetterOrDigit(c))
                    {
                        parsed = string.Empty;
                        return false;
                    }
                    str += c.ToString();
                    break;
                default:
                    parsed = string.Empty;
                    return false;
            }
            offset++;
        }
        
        parsed = str;
        return true;
    }
    
    /// <summary>
    /// Splits csv row to separated array.
    /// </summary>
    private bool Split(string csvRow, out string[] split)
    {
        split = SplitFields(csvRow).ToArray()!;
        return true;
    }
    
    private IEnumerable<string?> SplitFields(string csvRow)
    {
        var state = SplitState.Start;

        for (var offset = 0; offset < csvRow.Length; offset++)
        {
            switch (NextToken(csvRow, ref offset, true))
            {
                case TokenKind.Quote:
                    // Two quoted values with no comma between them are rejected.
                    if (state == SplitState.AfterValue)
                        throw new ImportException("Invalid csv file format", GetKey(), csvRow, lineNumber, offset);
                    state = SplitState.AfterValue;
                    // Steps past the opening quote; ReadValue leaves offset on the closing quote,
                    // which the loop increment then passes.
                    offset++;
                    yield return ReadValue(csvRow, ref offset);
                    break;
                case TokenKind.End:
                    // End is returned when only whitespace remains, so a trailing comma followed
                    // by spaces still yields its null.
                    if (state == SplitState.AfterComma)
                        yield return null;
                    yield break;
                case TokenKind.Comma:
                    if (state == SplitState.Start || state == SplitState.AfterComma)
                        yield return null;
                    state = SplitState.AfterComma;
                    break;
            }
        }

        if (state == SplitState.AfterComma)
            yield return null;
    }
    
    /// <summary>
    /// Obtains string value token.
    /// </summary>
    private string ReadValue(string csvRow, ref int offset)
    {
        string str = string.Empty;
        while (offset < csvRow.Length)
        {
            char c = csvRow[offset];
            switch (NextToken(csvRow, ref offset, false))
            {
                case TokenKind.End:
                case TokenKind.Quote:
                    return str;
                case TokenKind.Backslash:
                    // Moves onto the escaped character; the increment below then steps past it.
                    ++offset;
                    str += ReadEscape(csvRow, ref offset);
                    break;
                default:
                    str += c.ToString();
                    break;
            }
            ++offset;
        }
        return str;
    }
    
    /// <summary>
    /// Converts escape symbol to string type.
    /// </summary>
    private string ReadEscape(string csvRow, ref int offset)
    {
        string privateValue;

        if (offset >= csvRow.Length)
        {
            privateValue = string.Empty;
            return privateValue;
        }

        var indexer = csvRow[offset];
        switch (indexer)
        {
            case '"':
                privateValue = '"'.ToString();
                return privateValue;
            case '\\':
                privateValue = '\\'.ToString();
                return privateValue;
            case '\'':
                privateValue = '\''.ToString();
                return privateValue;
            case '0':
                privateValue = '\0'.ToString();
                return privateValue;
            case 'a':
                privateValue = '\a'.ToString();
                return privateValue;
            case 'b':
                privateValue = '\b'.ToString();
                return privateValue;
            case 'f':
                privateValue = '\f'.ToString();
                return privateValue;
            case 'n':
                privateValue = '\n'.ToString();
                return privateValue;
            case 'r':
                privateValue = '\r'.ToString();
                return privateValue;
            case 't':
                privateValue = '\t'.ToString();
                return privateValue;
            case 'v':
                privateValue = '\v'.ToString();
                return privateValue;
        }

        privateValue = indexer.ToString();
        return privateValue;
    }
    
    /// <summary>
    /// Obtains next token.
    /// </summary>
    private TokenKind NextToken(string csvRow, ref int offset, bool skipWhitespace)
    {
        while (offset < csvRow.Length)
        {
            char c = csvRow[offset];
            switch (c)
            {
                case '\t':
                case '\r':
                case ' ':
                    if (!skipWhitespace)
                        return TokenKind.Whitespace;
                    ++offset;
                    continue;
                case ':':
                    return TokenKind.Colon;
                case '"':
                    return TokenKind.Quote;
                case ',':
                    return TokenKind.Comma;
                case '\\':
                    return TokenKind.Backslash;
                default:
                    return TokenKind.Other;
            }
        }
        
        return TokenKind.End;
    }
    
    /// <summary>Releases all resources used by this reader.</summary>
    public void Dispose()
    {
        // Disposing the StreamReader also closes the stream it was created over.
        reader?.Dispose();
        // Cleared so TryReadLine returns false afterwards.
        readerInitialized = false;
        onDataLoaded?.Invoke();
    }
    
    /// <summary>Gets the length given in the header.</summary>
    public int GetIndex()
    {
        return length;
    }
    
    private void SetLength(int value)
    {
        length = value;
    }
    
    /// <summary>Gets the property names of header.</summary>
    public string[] GetNames()
    {
        return headers;
    }
    
    private void SetHeaders(string[] value)
    {
        headers = value;
    }
    
    /// <summary>Gets whether the file has no data section.</summary>
    public bool IsEmpty()
    {
        return isEmpty;
    }
    
    private void SetIsEmpty(bool value)
    {
        isEmpty = value;
    }
    
    /// <summary>Gets whether all data is read.</summary>
    public bool IsEndOfData()
    {
        return isEndOfData;
    }
    
    private void SetIsEndOfData(bool value)
    {
        isEndOfData = value;
    }
    
    /// <summary>Gets the name of column key.</summary>
    public string GetKey()
    {
        return key;
    }
    
    private void SetKey(string value)
    {
        key = value;
    }
    
    public bool TryGetStatus(out ILookupTable? row)
    {
        // Rows are read only after ReadHeader has reached the Data line; running out of lines
        // marks the end of data.
        if (!dataSectionReached || !TryReadLine(out var csvRow))
        {
            SetIsEndOfData(true);
            row = null;
            return false;
        }
        
        int offset = 0;
        // A second line named Data ends the data section. Other rows are split from where the name
        // read stopped, which is the start of the row when it begins with a quote.
        if (TryReadName(csvRow!, out var name, ref offset) && name == "Data")
        {
            row = null;
            SetIsEndOfData(true);
            return false;
        }
        
        if (!Split(csvRow!.Substring(offset), out var value))
        {
            row = null;
            return false;
        }
        
        // Values are matched to header names by position, and the row may hold more or fewer
        // values than there are headers.
        row = new ParsedRecord(GetNames(), value);
        return true;
    }
    
    private StreamReader CreateReader() => new StreamReader(stream);
    
    /// <summary>
    /// Maps each header name to its column index; with duplicate names the last position wins.
    /// </summary>
    private sealed class ParsedRecord : ILookupTable
    {
        private readonly IReadOnlyList<string> values;
        private readonly Dictionary<string, int> indexes;

        public ParsedRecord(IReadOnlyList<string> names, IReadOnlyList<string> values)
        {
            this.values = values;
            indexes = new Dictionary<string, int>();
            for (int i = 0; i < names.Count; i++)
            {
                indexes[names[i]] = i;
            }
        }

        public int Count => values.Count;

        /// <summary>
        /// Returns true for any known header name, even when the row is too short to hold that
        /// column, in which case value is null.
        /// </summary>
        public bool TryGetByName(string name, out string? value)
        {
            if (indexes.TryGetValue(name, out var index))
            {
                TryGetByIndex(index, out value);
                return true;
            }

            value = null;
            return false;
        }

        /// <summary>
        /// An index at or past the row's field count yields false and null.
        /// </summary>
        public bool TryGetByIndex(int index, out string? value)
        {
            if (values.Count > index)
            {
                value = values[index];
                return true;
            }

            value = null;
            return false;
        }
    }
}
