/*
 * Defines a protobuf-net message for one trade, mapping each property to a numbered wire field
 * through its ProtoMember attribute. Required members use plain fields and are always written.
 * Optional members keep a nullable or null backing field so that "unset" differs from zero or
 * empty. protobuf-net calls the matching ShouldSerialize method to decide whether to write such a
 * field, and the Reset method clears it back to unset.
 */
using System;
using System.ComponentModel;
using ProtoBuf;
using Cqg;

namespace Order2 {
  [ProtoContract()]
  public class Trade : IExtensible
  {
    /// <summary>
    /// Holds wire fields this contract does not declare, so they survive a read and rewrite; the
    /// Extensible helper creates it only when createIfMissing is true.
    /// </summary>
    private IExtension extensionObject;

    private string _trade_id;
    private uint _contract_id;
    private long _statement_date;
    
    private long? _trade_utc_time = new long?();

    private DateTime? _trade_utc_timestamp;

    private long _trade_date;
    private long _scaled_price;
    private double _price_correct;
    private uint _side;

    private uint? _uint32_qty = new uint?();
    private string _trade_counterparty;
    private bool? _is_aggressive = new bool?();
    private string _leg_execution_id;
    private uint? _open_close_effect = new uint?();
    private uint? _speculation_type = new uint?();

    private string _trade_match_id;

    private Cqg.Decimal _qty;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
      => Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    /// <summary>
    /// Wire field numbers, not declaration order, identify members, so 12 and 13 placed among lower
    /// numbers still decode correctly; renumbering a member breaks reading data written earlier.
    /// </summary>
    [ProtoMember(1, IsRequired = true, Name="trade_id", DataFormat = DataFormat.Default)]
    public string TradeId
    {
      get => _trade_id;
      set => _trade_id = value;
    }

    [ProtoMember(2, IsRequired = true, Name="contract_id", DataFormat = DataFormat.Default)]
    public uint ContractId
    {
      get => _contract_id;
      set => _contract_id = value;
    }

    /// <summary>
    /// ZigZag keeps small negative values short as varints: 0 encodes as 0, -1 as 1, and 1 as 2.
    /// </summary>
    [ProtoMember(3, IsRequired = true, Name="statement_date", DataFormat = DataFormat.ZigZag)]
    public long StatementDate
    {
      get => _statement_date;
      set => _statement_date = value;
    }

    [ProtoMember(4, IsRequired = false, Name="trade_utc_time", DataFormat = DataFormat.ZigZag)]
    [Obsolete]
    public long TradeUtcTime
    {
      // Reads 0 when unset, so only ShouldSerializeTradeUtcTime tells an unset value from a real
      // zero.
      get => _trade_utc_time ?? 0;
      set => _trade_utc_time = value;
    }
    public bool ShouldSerializeTradeUtcTime() => _trade_utc_time != null;
    public void ResetTradeUtcTime() => _trade_utc_time = null;

        
    /// <summary>
    /// WellKnown writes the DateTime as a google.protobuf.Timestamp message rather than as a raw
    /// number.
    /// </summary>
    [ProtoMember(12, IsRequired = true, Name = "trade_utc_timestamp", DataFormat = DataFormat.WellKnown)]
    public DateTime? TradeUtcTimestamp
    {
        get => _trade_utc_timestamp;
        set => _trade_utc_timestamp = value;
    }

    [ProtoMember(5, IsRequired = true, Name="trade_date", DataFormat = DataFormat.ZigZag)]
    public long TradeDate
    {
      get => _trade_date;
      set => _trade_date = value;
    }

    [ProtoMember(6, IsRequired = true, Name="scaled_price", DataFormat = DataFormat.ZigZag)]
    public long ScaledPrice
    {
      get => _scaled_price;
      set => _scaled_price = value;
    }

    [ProtoMember(13, IsRequired = true, Name="price_correct", DataFormat = DataFormat.Default)]
    public double PriceCorrect
    {
      get => _price_correct;
      set => _price_correct = value;
    }

    [ProtoMember(7, IsRequired = true, Name="side", DataFormat = DataFormat.Default)]
    public uint Side
    {
      get => _side;
      set => _side = value;
    }

    [ProtoMember(8, IsRequired = false, Name="uint32_qty", DataFormat = DataFormat.Default)]
    [Obsolete]
    public uint Uint32Qty
    {
      get => _uint32_qty ?? 0;
      set => _uint32_qty = value;
    }
    public bool ShouldSerializeUint32Qty() => _uint32_qty != null;
    public void ResetUint32Qty() => _uint32_qty = null;

    /// <summary>
    /// Unlike the optional members around it, this reference-typed member has no ShouldSerialize
    /// method; protobuf-net leaves a null value unwritten.
    /// </summary>
    [ProtoMember(16, IsRequired = false, Name="qty")]
    public Cqg.Decimal Qty
    {
      get => _qty;
      set => _qty = value;
    }

    [ProtoMember(9, IsRequired = false, Name="trade_counterparty", DataFormat = DataFormat.Default)]
    [DefaultValue("")]
    public string TradeCounterparty
    {
      // A null backing field is exposed as an empty string, so callers never receive null;
      // assigning null marks the member unset again.
      get => _trade_counterparty ?? string.Empty;
      set => _trade_counterparty = value;
    }
    /// <summary>
    /// An assigned empty string still counts as set and is written, whereas the Reset method
    /// returns the field to null so it is omitted.
    /// </summary>
    public bool ShouldSerializeTradeCounterparty() => _trade_counterparty != null;
    public void ResetTradeCounterparty() => _trade_counterparty = null;

    [ProtoMember(10, IsRequired = false, Name="is_aggressive", DataFormat = DataFormat.Default)]
    public bool IsAggressive
    {
      // Unset reads as false, which is also a real value, so only ShouldSerializeIsAggressive
      // distinguishes the two.
      get => _is_aggressive ?? default;
      set => _is_aggressive = value;
    }
    public bool ShouldSerializeIsAggressive() => _is_aggressive != null;
    /// <summary>
    /// The default of a nullable bool is null, so this clears the member in the same way the other
    /// Reset methods do.
    /// </summary>
    public void ResetIsAggressive() => _is_aggressive = default;

    [ProtoMember(11, IsRequired = false, Name="leg_execution_id", DataFormat = DataFormat.Default)]
    [DefaultValue("")]
    public string LegExecutionId
    {
      get => _leg_execution_id ?? string.Empty;
      set => _leg_execution_id = value;
    }
    public bool ShouldSerializeLegExecutionId() => _leg_execution_id != null;
    public void ResetLegExecutionId() => _leg_execution_id = null;

    [ProtoMember(14, IsRequired = false, Name="open_close_effect", DataFormat = DataFormat.Default)]
    public uint OpenCloseEffect
    {
      get => _open_close_effect ?? 0;
      set => _open_close_effect = value;
    }
    public bool ShouldSerializeOpenCloseEffect() => _open_close_effect != null;
    public void ResetOpenCloseEffect() => _open_close_effect = null;

    [ProtoMember(15, IsRequired = false, Name="speculation_type", DataFormat = DataFormat.Default)]
    public uint SpeculationType
    {
      // As with the other optional numbers, 0 here may mean either unset or an explicit zero.
      get => _speculation_type ?? 0;
      set => _speculation_type = value;
    }
    public bool ShouldSerializeSpeculationType() => _speculation_type != null;
    public void ResetSpeculationType() => _speculation_type = null;

    [ProtoMember(17, IsRequired = false, Name="trade_match_id", DataFormat = DataFormat.Default)]
    [DefaultValue("")]
    public string TradeMatchId
    {
      get => _trade_match_id ?? string.Empty;
      set => _trade_match_id = value;
    }
    public bool ShouldSerializeTradeMatchId() => _trade_match_id != null;
    public void ResetTradeMatchId() => _trade_match_id = null;
  }
}
