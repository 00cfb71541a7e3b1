/*
 * Exception that carries a column name and a message, read back through Column and GetMessage.
 */
using System;

internal sealed partial class ColumnValidationException : Exception
{
    private readonly string _message;
    private readonly string _column;

    public string Column => _column;

    public string GetMessage()
    {
        return _message;
    }
}
