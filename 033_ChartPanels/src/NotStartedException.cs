using System;

/// <summary>
/// Thrown when a record operation runs on a mapping, structure or service that has not been started
/// (registered) yet.
/// </summary>
internal sealed class NotStartedException : InvalidOperationException
{
    public NotStartedException(string message)
        : base(message)
    {
    }
}
