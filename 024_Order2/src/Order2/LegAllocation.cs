/*
 * One leg's share of an allocation as a protobuf message: contract id, quantity, price, side,
 * allocation id and trade match id, all optional. Scalars sit in nullable fields with
 * ShouldSerialize and Reset pairs. Because each getter returns 0 when unset, only ShouldSerializeX
 * tells an unset value from a real zero.
 */
using ProtoBuf;
using System;
using System.ComponentModel;

#nullable disable
namespace Order2
{
  [ProtoContract]
  public class LegAllocation : IExtensible
  {
    private IExtension extensionObject;
    private uint? contractId;
    /// <summary>
    /// Qty is the only member without a presence flag or Reset method. Whether it is written
    /// depends on how the serializer treats the Cqg.Decimal value itself.
    /// </summary>
    private Cqg.Decimal qty;
    private double? price;
    private uint? side;
    private long? legAllocId;
    private string tradeMatchId;

    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
    {
      return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }

    /// <summary>
    /// TwosComplement on a uint is a plain varint, so ids below 128 take one byte.
    /// </summary>
    [ProtoMember(1, IsRequired = false, Name = "contract_id", DataFormat = DataFormat.TwosComplement)]
    public uint ContractId
    {
      get => this.contractId.GetValueOrDefault();
      set => this.contractId = new uint?(value);
    }

    public bool ShouldSerializeContractId() => this.contractId.HasValue;

    public void ResetContractId() => this.contractId = new uint?();

    [ProtoMember(2, IsRequired = false, Name = "qty", DataFormat = DataFormat.Default)]
    public Cqg.Decimal Qty
    {
      get => this.qty;
      set => this.qty = value;
    }

    /// <summary>
    /// FixedSize always spends eight bytes on the price when it is present.
    /// </summary>
    [ProtoMember(3, IsRequired = false, Name = "price", DataFormat = DataFormat.FixedSize)]
    public double Price
    {
      get => this.price.GetValueOrDefault();
      set => this.price = new double?(value);
    }

    public bool ShouldSerializePrice() => this.price.HasValue;

    public void ResetPrice() => this.price = new double?();

    [ProtoMember(4, IsRequired = false, Name = "side", DataFormat = DataFormat.TwosComplement)]
    public uint Side
    {
      get => this.side.GetValueOrDefault();
      set => this.side = new uint?(value);
    }

    public bool ShouldSerializeSide() => this.side.HasValue;

    public void ResetSide() => this.side = new uint?();

    /// <summary>
    /// ZigZag on a long keeps negative ids short: -1 encodes as 1.
    /// </summary>
    [ProtoMember(5, IsRequired = false, Name = "leg_alloc_id", DataFormat = DataFormat.ZigZag)]
    public long LegAllocId
    {
      get => this.legAllocId.GetValueOrDefault();
      set => this.legAllocId = new long?(value);
    }

    public bool ShouldSerializeLegAllocId() => this.legAllocId.HasValue;

    public void ResetLegAllocId() => this.legAllocId = new long?();

    [ProtoMember(6, IsRequired = false, Name = "trade_match_id", DataFormat = DataFormat.Default)]
    [DefaultValue("")]
    public string TradeMatchId
    {
      // An empty trade match id reads the same as an unset one; only ShouldSerializeTradeMatchId
      // tells them apart.
      get => this.tradeMatchId ?? string.Empty;
      set => this.tradeMatchId = value;
    }

    public bool ShouldSerializeTradeMatchId() => this.tradeMatchId != null;

    public void ResetTradeMatchId() => this.tradeMatchId = (string) null;
  }
}
