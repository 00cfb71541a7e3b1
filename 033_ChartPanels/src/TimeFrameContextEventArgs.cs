/*
 * Carries one CodeEntry through an event, which handlers read back with GetContext.
 */
using System;

internal sealed class TimeFrameContextEventArgs : EventArgs
{
    private readonly CodeEntry _context;

    public TimeFrameContextEventArgs(CodeEntry context)
    {
        _context = context;
    }

    public CodeEntry GetContext() => _context;
}
