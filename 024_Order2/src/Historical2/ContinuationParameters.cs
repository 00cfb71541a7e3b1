/*
 * Protobuf-net message giving a continuation type and whether to equalize, plus an extension store
 * for unknown tags.
 */
namespace Historical2
{
  [global::ProtoBuf.ProtoContract()]
  public class ContinuationParameters :
    global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// Required and non-nullable, so it is always written, including 0. It is a raw uint, so a
    /// ContinuationType value must be cast to store it here.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true)]
    public uint continuation_type { get; set; }

    /// <summary>
    /// DefaultValue(false) matches what the getter returns when unset, but ShouldSerializeEqualize
    /// decides whether the field is written. An explicit false is therefore still sent.
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"equalize")]
    [global::System.ComponentModel.DefaultValue(false)]
    public bool Equalize
    {
      get => __pbn__Equalize.GetValueOrDefault();
      set => __pbn__Equalize = value;
    }
    public bool ShouldSerializeEqualize() => __pbn__Equalize.HasValue;
    public void ResetEqualize() => __pbn__Equalize = null;
    private bool? __pbn__Equalize;

    private global::ProtoBuf.IExtension? __pbn__extensionData;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

    [global::ProtoBuf.ProtoContract()]
    public enum ContinuationType
    {
      [global::ProtoBuf.ProtoEnum(Name = @"CONTINUATION_TYPE_ACTIVE")]
      ContinuationTypeActive = 1,
      [global::ProtoBuf.ProtoEnum(Name = @"CONTINUATION_TYPE_STANDARD")]
      ContinuationTypeStandard = 2,
    }

  }
}
