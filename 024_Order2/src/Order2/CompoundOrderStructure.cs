/*
 * Describes the shape of a compound order as a protobuf message: a required type and client id, a
 * list of entries, and three optional signed offsets. Each entry may carry another
 * CompoundOrderStructure, so messages nest into a tree of any depth. The offsets keep nullable
 * backing fields, so "not set" and "set to 0" differ on the wire.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;

#nullable disable
namespace Order2
{
  [ProtoContract]
  public class CompoundOrderStructure : IExtensible
  {
    private IExtension extensionObject;
    private uint type;
    private string clCompoundId;
    private int? profitOffset;
    private int? lossOffset;
    private int? stopLimitOffset;

    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
    {
      return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }

    /// <summary>
    /// Required, so the type is written even when it is 0.
    /// </summary>
    [ProtoMember(1, IsRequired = true, Name = "type", DataFormat = DataFormat.TwosComplement)]
    public uint Type
    {
      get => this.type;
      set => this.type = value;
    }

    [ProtoMember(2, IsRequired = true, Name = "cl_compound_id", DataFormat = DataFormat.Default)]
    public string ClCompoundId
    {
      get => this.clCompoundId;
      set => this.clCompoundId = value;
    }

    [ProtoMember(3, Name = "compound_order_entries", DataFormat = DataFormat.Default)]
    public List<CompoundOrderStructureEntry> CompoundOrderEntries { get; } = new List<CompoundOrderStructureEntry>();

    /// <summary>
    /// ZigZag keeps negative offsets short: -1 encodes as 1 and 1 as 2.
    /// </summary>
    [ProtoMember(4, IsRequired = false, Name = "profit_offset", DataFormat = DataFormat.ZigZag)]
    public int ProfitOffset
    {
      get => this.profitOffset.GetValueOrDefault();
      set => this.profitOffset = new int?(value);
    }

    /// <summary>
    /// The getter returns 0 when the offset is unset, so this check, not the value, decides whether
    /// the field is written. After ProfitOffset = 0 it is still sent; ResetProfitOffset makes it
    /// absent again. The loss and stop-limit offsets work the same way.
    /// </summary>
    public bool ShouldSerializeProfitOffset() => this.profitOffset.HasValue;

    public void ResetProfitOffset() => this.profitOffset = new int?();

    [ProtoMember(5, IsRequired = false, Name = "loss_offset", DataFormat = DataFormat.ZigZag)]
    public int LossOffset
    {
      get => this.lossOffset.GetValueOrDefault();
      set => this.lossOffset = new int?(value);
    }

    public bool ShouldSerializeLossOffset() => this.lossOffset.HasValue;

    public void ResetLossOffset() => this.lossOffset = new int?();

    [ProtoMember(6, IsRequired = false, Name = "stop_limit_offset", DataFormat = DataFormat.ZigZag)]
    public int StopLimitOffset
    {
      get => this.stopLimitOffset.GetValueOrDefault();
      set => this.stopLimitOffset = new int?(value);
    }

    public bool ShouldSerializeStopLimitOffset() => this.stopLimitOffset.HasValue;

    public void ResetStopLimitOffset() => this.stopLimitOffset = new int?();
  }
}
