/*
 * A mutable notification record holding an identifier, time, source, title, message, icon state
 * and an optional link; the unique identifier is read and written through methods rather than a
 * property.
 */
using System;
using JetBrains.Annotations;

[PublicAPI]
internal sealed class Notification
{
    private Guid _uniqueId;

    public string? Id { get; set; }

    public DateTime Time { get; set; }

    public Guid GetUniqueId()
    {
        return _uniqueId;
    }

    public void SetUniqueId(Guid uniqueId)
    {
        _uniqueId = uniqueId;
    }

    public string? Source { get; set; }

    public string? Title { get; set; }

    public string? Message { get; set; }

    public IconState SourceType { get; set; }

    public Uri? Uri { get; set; }
}
