/*
 * Wraps one PlaybackCommand, given at construction, and exposes it read-only through Command.
 */
using ChartPanels;

internal sealed class CommandAccessor
{
    private readonly PlaybackCommand _command;

    public CommandAccessor(PlaybackCommand command)
    {
        _command = command;
    }

    public PlaybackCommand Command
    {
        get { return _command; }
    }
}
