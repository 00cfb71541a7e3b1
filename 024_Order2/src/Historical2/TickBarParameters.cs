/*
 * Protobuf message for tick bar settings, holding one optional flag, use_flat_ticks, that is
 * written only when set.
 */
using ProtoBuf;

namespace Historical2
{
  [ProtoContract]
  public class TickBarParameters : IExtensible
  {
    private bool? _useFlatTicks;
    private IExtension _extensionObject;

    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
    {
      return Extensible.GetExtensionObject(ref this._extensionObject, createIfMissing);
    }

    [ProtoMember(1, Name = "use_flat_ticks", IsRequired = false)]
    public bool UseFlatTicks
    {
      // Unset reads as false, so use ShouldSerializeUseFlatTicks to tell an explicit false from an
      // absent value.
      get{ return this._useFlatTicks ?? false; }
      set{ this._useFlatTicks = new bool?(value); }
    }

    public bool ShouldSerializeUseFlatTicks()
    {
      return this._useFlatTicks.HasValue;
    }

    public void ResetUseFlatTicks()
    {
      this._useFlatTicks = new bool?();
    }
  }
}
