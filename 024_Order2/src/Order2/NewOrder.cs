/*
 * Protocol Buffers message wrapping a required Order (field 1) and an optional suspend flag (field
 * 2), which tracks whether the flag was ever set.
 */
using System.Collections.Generic;
namespace Order2
{
  [global::ProtoBuf.ProtoContract()]
  public class NewOrder : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// Null means suspend was never set; this is separate from an explicit false.
    /// </summary>
    private bool? _suspend;
    private Order _order;
    private global::ProtoBuf.IExtension extensionObject;

    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    {
      return global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }

    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = "order", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public Order Order
    {
      get
      {
        return this._order;
      }
      set
      {
        this._order = value;
      }
    }

    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = "suspend", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public bool Suspend
    {
      get
      {
        // An unset flag reads as false.
        return this._suspend.GetValueOrDefault();
      }
      set
      {
        this._suspend = new bool?(value);
      }
    }

    /// <summary>
    /// protobuf-net writes field 2 only while this returns true, so an explicitly set false is
    /// still serialized.
    /// </summary>
    public bool ShouldSerializeSuspend()
    {
      return this._suspend.HasValue;
    }

    public void ResetSuspend()
    {
      // Makes the flag unset again, so it is omitted on serialization.
      this._suspend = new bool?();
    }
  }
}
