/*
 * Immutable holder for a dialog's caption, text and error flag, plus an optional callback.
 * GetAction returns null when the three-argument constructor was used, and the callback is only
 * stored and handed out, never invoked here.
 */
#nullable disable
using System;

internal sealed class DialogMessage
{
    private readonly string _caption;
    private readonly string _text;
    private readonly bool _isError;
    private readonly Action _setErrorState;

    public DialogMessage(string caption, string text, bool isError)
    {
        _caption = caption;
        _text = text;
        _isError = isError;
        _setErrorState = null;
    }

    public DialogMessage(string caption, string text, bool isError, Action setErrorState)
    {
        _caption = caption;
        _text = text;
        _isError = isError;
        _setErrorState = setErrorState;
    }

    public string Caption => _caption;

    public string Text => _text;

    public bool IsError => _isError;

    public Action GetAction() => _setErrorState;
}
