using System;

/// <summary>
/// Представляет исключение возникающее при попадании в ветвь программы, 
/// представляющую собой случай биржи с невалидным кодом.
/// </summary>
public sealed class WrappedMessageException : Exception
{
    /// <summary>
    /// Kept separately because the message embeds the code in text; GetMessage returns the raw
    /// code, which may be null.
    /// </summary>
    readonly string _exchangeCode;

    /// <summary>
    /// Возвращает код биржи, вызвавшей исключение <see cref="WrappedMessageException"/>.
    /// </summary>
    public string GetMessage()
    {
        return _exchangeCode;
    }
    /// <summary>
    /// Исключение вызываемое получением невалидного кода биржи <paramref name="code"/>.
    /// </summary>
    public WrappedMessageException(string code)
        : base("Exchange with code " + code + " is invalid!")
    {
        _exchangeCode = code;
    }
}
