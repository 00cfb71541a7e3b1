/*
 * Parameters of a cross order as a protobuf message: repeated side and leg allocations, an
 * optional price and an optional transaction id. Both lists are created with the object and have
 * no setter, so they are never null and callers add items rather than assign lists.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.ComponentModel;
using IExtension = ProtoBuf.IExtension;

#nullable disable
namespace Order2
{
  [ProtoContract]
  public class CrossOrderParameters : IExtensible
  {
    private IExtension extensionObject;
    private double? price;
    private string transactionId;

    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
    {
      return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }

    [ProtoMember(1, IsRequired = false, Name = "side_allocations", DataFormat = DataFormat.Default)]
    public List<SideAllocation> SideAllocations { get; } = new List<SideAllocation>();

    /// <summary>
    /// FixedSize writes the double as eight raw bytes. The nullable field lets an explicit price of
    /// 0.0 be sent, while an unset price reads as 0.0 and is left out.
    /// </summary>
    [ProtoMember(2, IsRequired = false, Name = "price", DataFormat = DataFormat.FixedSize)]
    public double Price
    {
      get => this.price.GetValueOrDefault();
      set => this.price = new double?(value);
    }

    public bool ShouldSerializePrice() => this.price.HasValue;

    public void ResetPrice() => this.price = new double?();

    [ProtoMember(3, IsRequired = false, Name = "transaction_id", DataFormat = DataFormat.Default)]
    [DefaultValue("")]
    public string TransactionId
    {
      // As with the price, a null field reads as "" and is not written; ResetTransactionId returns
      // it to that state.
      get => this.transactionId ?? string.Empty;
      set => this.transactionId = value;
    }

    public bool ShouldSerializeTransactionId() => this.transactionId != null;

    public void ResetTransactionId() => this.transactionId = (string) null;

    [ProtoMember(4, IsRequired = false, Name = "leg_allocations", DataFormat = DataFormat.Default)]
    public List<LegAllocation> LegAllocations { get; } = new List<LegAllocation>();
  }
}
