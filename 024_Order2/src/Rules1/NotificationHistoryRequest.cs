/*
 * Carries an optional UTC time range for a notification history query as a protobuf-net contract.
 * Both bounds are nullable, so either end can be left open, and a null bound is not written.
 * Fields read from the wire that map to no member are kept in the extension object.
 */
using ProtoBuf;
using System;

namespace Rules1;

[ProtoContract]
public class NotificationHistoryRequest : IExtensible
{
    private IExtension extensionObject;

    private DateTime? fromUtcTimestamp;

    private DateTime? toUtcTimestamp;

    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
    {
        return global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }

    [ProtoMember(1, Name = "from_utc_timestamp", DataFormat = DataFormat.WellKnown)]
    public DateTime? FromUtcTimestamp
    {
        get
        {
            return this.fromUtcTimestamp;
        }
        set
        {
            this.fromUtcTimestamp = value;
        }
    }

    [ProtoMember(2, Name = "to_utc_timestamp", DataFormat = DataFormat.WellKnown)]
    public DateTime? ToUtcTimestamp
    {
        get
        {
            return this.toUtcTimestamp;
        }
        set
        {
            this.toUtcTimestamp = value;
        }
    }
}
