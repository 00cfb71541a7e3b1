/*
 * Describes one notification in a history result: title and body as Text messages, the id of a
 * rule, a set of properties and the time it occurred. Title, body, rule id and timestamp are
 * marked required. The properties form a repeated field held in a list that is never null.
 */
using ProtoBuf;
using Shared1;
using System;
using System.Collections.Generic;

namespace Rules1;

[ProtoContract]
public class NotificationReport : IExtensible
{
    private IExtension extensionObject;

    private Text title;

    private Text body;

    private string ruleId;

    private readonly List<NotificationProperty> notificationProperties = new List<NotificationProperty>();

    private DateTime? whenUtcTimestamp;

    /// <summary>
    /// Returns the store for fields that map to no member. It is created only when createIfMissing
    /// is true, so unknown fields survive a read-then-write round trip.
    /// </summary>
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
    {
        return global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }

    [ProtoMember(1, Name = "title", DataFormat = DataFormat.Default, IsRequired = true)]
    public Text Title
    {
        get
        {
            return this.title;
        }
        set
        {
            this.title = value;
        }
    }

    [ProtoMember(2, Name = "body", DataFormat = DataFormat.Default, IsRequired = true)]
    public Text Body
    {
        get
        {
            return this.body;
        }
        set
        {
            this.body = value;
        }
    }

    [ProtoMember(3, Name = "rule_id", DataFormat = DataFormat.Default, IsRequired = true)]
    public string RuleId
    {
        get
        {
            return this.ruleId;
        }
        set
        {
            this.ruleId = value;
        }
    }

    [ProtoMember(4, Name = "notification_property", DataFormat = DataFormat.Default)]
    public List<NotificationProperty> NotificationProperties => this.notificationProperties;

    /// <summary>
    /// Encoded as a well-known Timestamp. The type stays nullable even though the member is marked
    /// required.
    /// </summary>
    [ProtoMember(5, Name = "when_utc_timestamp", DataFormat = DataFormat.WellKnown, IsRequired = true)]
    public DateTime? WhenUtcTimestamp
    {
        get
        {
            return this.whenUtcTimestamp;
        }
        set
        {
            this.whenUtcTimestamp = value;
        }
    }
}
