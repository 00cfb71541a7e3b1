/*
 * Generic wrappers for Bybit responses that carry a payload under "data" together with paging or
 * validity fields. Each ToString builds a multi-line dump of its fields and renders Data through
 * ArrayToString.
 */
using System.Text;
using Utils.Common;

namespace BRARIVIA.Bybit.Messages;

public class BybitCursorResponse<T>
{
    [JsonProperty("data")]
    public T Data { get; set; }

    /// <summary>
    /// There is no JsonProperty here, so Newtonsoft binds it by name, matching "cursor"
    /// case-insensitively.
    /// </summary>
    public string Cursor { get; set; }

    public override string ToString()
    {
        // The header line is followed by one line per field and a trailing blank line.
        var sb = new StringBuilder("CursorResponse:");
        sb.AppendLine();
        sb.AppendLine($"Cursor: {Cursor}");
        sb.AppendLine($"Data: {Data.ArrayToString()}");
        sb.AppendLine();
        return sb.ToString();
    }
}

public class BybitPaginatedResponse<T>
{
    [JsonProperty("data")]
    public T Data { get; set; }

    [JsonProperty("current_page")]
    public int CurrentPage { get; set; }
        
    [JsonProperty("last_page")]
    public int LastPage { get; set; }
        
    public override string ToString()
    {
        var sb = new StringBuilder("PaginatedResponse:");
        sb.AppendLine();
        sb.AppendLine($"Curr page: {CurrentPage}");
        sb.AppendLine($"Last page: {LastPage}");
        sb.AppendLine($"Data: {Data.ArrayToString()}");
        sb.AppendLine();
        return sb.ToString();
    }
}

public class BybitValidWrap<T>
{
    /// <summary>
    /// IsValid comes from "is_valid" and is reported alongside Data; nothing here checks it before
    /// Data is read.
    /// </summary>
    [JsonProperty("is_valid")]
    public bool IsValid { get; set; }
        
    [JsonProperty("data")]
    public T Data { get; set; }
        
    public override string ToString()
    {
        var sb = new StringBuilder("ValidWrap:");
        sb.AppendLine();
        sb.AppendLine($"Is valid: {IsValid}");
        sb.AppendLine($"Data: {Data.ArrayToString()}");
        sb.AppendLine();
        return sb.ToString();
    }
}
