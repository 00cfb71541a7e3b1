/*
 * Protobuf-net message carrying a working-time window as a start day and time and an end day and
 * time. All four fields are marked required and encoded as plain signed varints. The IExtensible
 * member keeps unknown fields from incoming data in extensionObject, which
 * Extensible.GetExtensionObject creates on first request only when createIfMissing is true.
 */
namespace BRARIVIA.Core.Server.Auth;

[global::ProtoBuf.ProtoContract(Name="WorkingTimeResponse")]
[global::System.Serializable]
public class WorkingTimeResponse : global::ProtoBuf.IExtensible
{
    private int _StartDay;
    /// <summary>
    /// Field numbers 1 to 4 set the order on the wire, so changing them breaks compatibility with
    /// data already encoded.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"StartDay", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int StartDay
    {
        get => _StartDay;
        set => _StartDay = value;
    }

    private long _StartTime;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"StartTime", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public long StartTime
    {
        get => _StartTime;
        set => _StartTime = value;
    }

    private int _EndDay;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"EndDay", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int EndDay
    {
        get => _EndDay;
        set => _EndDay = value;
    }

    private long _EndTime;
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"EndTime", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public long EndTime
    {
        get => _EndTime;
        set => _EndTime = value;
    }

    private global::ProtoBuf.IExtension? extensionObject;

    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
}
