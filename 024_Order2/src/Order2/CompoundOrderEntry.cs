/*
 * Wraps one compound-order member as a protobuf message with three optional nested messages:
 * order, compound_order and use_order. Each is a plain reference with no presence flag, so a null
 * one is left out when written. Nothing here stops more than one from being set.
 */
using ProtoBuf;
using IExtension = ProtoBuf.IExtension;

#nullable disable
namespace Order2
{
  [ProtoContract]
  public class CompoundOrderEntry : IExtensible
  {
    private IExtension extensionObject;
    private Order order;
    private CompoundOrder compoundOrder;
    private UseOrder useOrder;

    /// <summary>
    /// Unknown fields met while reading are kept in extensionObject, which is created lazily, and
    /// only when createIfMissing is true.
    /// </summary>
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
    {
      return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }

    [ProtoMember(1, IsRequired = false, Name = "order", DataFormat = DataFormat.Default)]
    public Order Order
    {
      get => this.order;
      set => this.order = value;
    }

    [ProtoMember(2, IsRequired = false, Name = "compound_order", DataFormat = DataFormat.Default)]
    public CompoundOrder CompoundOrder
    {
      get => this.compoundOrder;
      set => this.compoundOrder = value;
    }

    [ProtoMember(3, IsRequired = false, Name = "use_order", DataFormat = DataFormat.Default)]
    public UseOrder UseOrder
    {
      get => this.useOrder;
      set => this.useOrder = value;
    }
  }
}
