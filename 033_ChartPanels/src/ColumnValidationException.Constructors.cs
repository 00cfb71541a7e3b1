using System;

internal sealed partial class ColumnValidationException
{
    /// <summary>
    /// A column of a table whose value failed to read or convert; the failure is kept as the inner
    /// exception and its text as the message.
    /// </summary>
    public ColumnValidationException(string table, string column, Exception innerException)
        : base($"{table}.{column}: {innerException?.Message}", innerException)
    {
        _column = column;
        _message = innerException?.Message ?? string.Empty;
    }
}
