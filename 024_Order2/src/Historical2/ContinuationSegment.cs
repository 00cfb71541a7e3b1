/*
 * Protobuf-net message carrying one optional symbol string for a continuation segment, with an
 * extension store for unknown tags.
 */
namespace Historical2
{
  [global::ProtoBuf.ProtoContract()]
  public class ContinuationSegment :
    global::ProtoBuf.IExtensible
  {
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"cqg_symbol")]
    [global::System.ComponentModel.DefaultValue("")]
    public string CqgSymbol
    {
      // Unset reads as an empty string rather than null. ShouldSerializeCqgSymbol checks the
      // backing field, so any explicitly assigned value is still written, even one equal to this
      // fallback.
      get => __pbn__CqgSymbol ?? "";
      set => __pbn__CqgSymbol = value;
    }
    public bool ShouldSerializeCqgSymbol() => __pbn__CqgSymbol != null;
    public void ResetCqgSymbol() => __pbn__CqgSymbol = null;
    private string? __pbn__CqgSymbol;

    private global::ProtoBuf.IExtension? __pbn__extensionData;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
  }
}
