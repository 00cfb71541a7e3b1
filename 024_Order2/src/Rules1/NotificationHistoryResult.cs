/*
 * Wraps the list of notification reports returned for a history query, serialized as repeated
 * field 1.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Rules1;

[ProtoContract]
public class NotificationHistoryResult : IExtensible
{
    private IExtension extensionObject;

    private readonly List<NotificationReport> notificationReports = new List<NotificationReport>();

    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
    {
        return global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }

    /// <summary>
    /// The property has no setter, so deserialization appends into the list created at
    /// construction, and the list is never null.
    /// </summary>
    [ProtoMember(1, Name = "notification_report", DataFormat = DataFormat.Default)]
    public List<NotificationReport> NotificationReports => this.notificationReports;
}
