/*
 * One node of a compound order structure, holding a chain order id, a nested
 * CompoundOrderStructure, or both, since nothing here enforces a choice between them.
 */
using ProtoBuf;
using System.ComponentModel;

#nullable disable
namespace Order2
{
  [ProtoContract]
  public class CompoundOrderStructureEntry : IExtensible
  {
    private IExtension extensionObject;
    private string chainOrderId;
    private CompoundOrderStructure compoundOrderStructure;

    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
    {
      return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }

    [ProtoMember(1, IsRequired = false, Name = "chain_order_id", DataFormat = DataFormat.Default)]
    [DefaultValue("")]
    public string ChainOrderId
    {
      // A null field reads as empty, but ShouldSerializeChainOrderId tests the field itself. An id
      // explicitly set to "" is therefore still written, while a reset one is not.
      get => this.chainOrderId ?? string.Empty;
      set => this.chainOrderId = value;
    }

    public bool ShouldSerializeChainOrderId() => this.chainOrderId != null;

    public void ResetChainOrderId() => this.chainOrderId = (string) null;

    [ProtoMember(2, IsRequired = false, Name = "compound_order_structure", DataFormat = DataFormat.Default)]
    public CompoundOrderStructure CompoundOrderStructure
    {
      get => this.compoundOrderStructure;
      set => this.compoundOrderStructure = value;
    }
  }
}
