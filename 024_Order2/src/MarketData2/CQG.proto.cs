/*
 * Defines protobuf-net contracts for a detailed depth-of-market message. A DetailedDOM carries
 * flags and a list of DetailedDOMAtPrice levels, and each level carries a side, a scaled price and
 * a list of DetailedDOMOrder entries. ExchangeSpecificMarketState is a separate tag/value pair.
 * Optional scalars sit in nullable backing fields: the getter reports the type default, while the
 * ShouldSerialize method that protobuf-net checks decides whether the field is written, and Reset
 * returns it to unset. Each class keeps unknown wire fields in an extension object so they survive
 * a read-then-write.
 */
namespace MarketData2 {
  [global::ProtoBuf.ProtoContract()]
  public class DetailedDOM : global::ProtoBuf.IExtensible {
    /// <summary>
    /// The list is created with the object and never replaced, so PriceLevels is never null and
    /// deserialization adds levels into this same instance.
    /// </summary>
    private readonly global::System.Collections.Generic.List<DetailedDOMAtPrice> _price_levels = new global::System.Collections.Generic.List<DetailedDOMAtPrice>();
    /// <summary>
    /// Creates the store for unrecognised fields only when createIfMissing is true, keeping it in
    /// _extensionData.
    /// </summary>
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref _extensionData, createIfMissing);
    private bool? _is_detailed_dom_complete;
    [global::ProtoBuf.ProtoMember(1, Name=@"is_detailed_dom_complete")]
    public bool IsDetailedDomComplete
    {
      get { return _is_detailed_dom_complete ?? default(bool); }
      set { _is_detailed_dom_complete = value; }
    }
    /// <summary>
    /// This tests presence, not value. After construction the getter gives false and this returns
    /// false, so field 1 is omitted. After IsDetailedDomComplete = false it returns true and false
    /// is written explicitly.
    /// </summary>
    public bool ShouldSerializeIsDetailedDomComplete() => _is_detailed_dom_complete != null;
    /// <summary>
    /// Setting the field back to null makes the getter fall back to false and drops the field from
    /// output again.
    /// </summary>
    public void ResetIsDetailedDomComplete() => _is_detailed_dom_complete = null;

    private bool? _is_stale;
    [global::ProtoBuf.ProtoMember(2, Name=@"is_stale")]
    public bool IsStale
    {
      get { return _is_stale ?? default(bool); }
      set { _is_stale = value; }
    }
    public bool ShouldSerializeIsStale() => _is_stale != null;
    public void ResetIsStale() => _is_stale = null;

    private bool? _is_snapshot;
    [global::ProtoBuf.ProtoMember(3, Name=@"is_snapshot")]
    public bool IsSnapshot
    {
      get { return _is_snapshot ?? default(bool); }
      set { _is_snapshot = value; }
    }
    public bool ShouldSerializeIsSnapshot() => _is_snapshot != null;
    public void ResetIsSnapshot() => _is_snapshot = null;

    [global::ProtoBuf.ProtoMember(4, Name=@"price_levels")]
    public global::System.Collections.Generic.List<DetailedDOMAtPrice> PriceLevels
    {
      get { return _price_levels; }
    }

    private global::ProtoBuf.IExtension _extensionData;
  }

  [global::ProtoBuf.ProtoContract()]
  public class DetailedDOMAtPrice : global::ProtoBuf.IExtensible {
    /// <summary>
    /// Same get-only list pattern as PriceLevels, so Orders is never null and fills in place when
    /// read.
    /// </summary>
    private readonly global::System.Collections.Generic.List<DetailedDOMOrder> _orders = new global::System.Collections.Generic.List<DetailedDOMOrder>();
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref _extensionData, createIfMissing);
    private int? _scaled_price;
    /// <summary>
    /// ZigZag encoding keeps negative prices short on the wire by mapping -1 to 1, 1 to 2 and -2 to
    /// 3 before varint coding.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"scaled_price", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    public int ScaledPrice
    {
      get { return _scaled_price ?? default(int); }
      set { _scaled_price = value; }
    }
    public bool ShouldSerializeScaledPrice() => _scaled_price != null;
    public void ResetScaledPrice() => _scaled_price = null;

    /// <summary>
    /// Side is required and not nullable, so it has no presence tracker: it is always written and
    /// reads 0 until set.
    /// </summary>
    private uint _side;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"side")]
    public uint Side
    {
      get { return _side; }
      set { _side = value; }
    }
    private bool? _is_snapshot;
    [global::ProtoBuf.ProtoMember(3, Name=@"is_snapshot")]
    public bool IsSnapshot
    {
      get { return _is_snapshot ?? default(bool); }
      set { _is_snapshot = value; }
    }
    public bool ShouldSerializeIsSnapshot() => _is_snapshot != null;
    public void ResetIsSnapshot() => _is_snapshot = null;

    [global::ProtoBuf.ProtoMember(4, Name=@"orders")]
    public global::System.Collections.Generic.List<DetailedDOMOrder> Orders
    {
      get { return _orders; }
    }

    private global::ProtoBuf.IExtension _extensionData;
  }

  [global::ProtoBuf.ProtoContract()]
  public class DetailedDOMOrder : global::ProtoBuf.IExtensible {
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref _extensionData, createIfMissing);
    private string _detailed_dom_order_id;
    /// <summary>
    /// This field is required but has no null fallback, so the getter returns null until the value
    /// is assigned or read from the wire.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"detailed_dom_order_id")]
    public string DetailedDomOrderId
    {
      get { return _detailed_dom_order_id; }
      set { _detailed_dom_order_id = value; }
    }
    private uint? _operation;
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"operation")]
    public uint operation
    {
      get { return _operation ?? default(uint); }
      set { _operation = value; }
    }
    public bool ShouldSerializeoperation() => _operation != null;
    public void Resetoperation() => _operation = null;

    private uint? _order_index;
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"order_index")]
    public uint OrderIndex
    {
      get { return _order_index ?? default(uint); }
      set { _order_index = value; }
    }
    public bool ShouldSerializeOrderIndex() => _order_index != null;
    public void ResetOrderIndex() => _order_index = null;

    private ulong? _scaled_volume;
    /// <summary>
    /// Because this member is marked obsolete, any use of it raises a compiler warning; Volume
    /// carries field 7 beside it.
    /// </summary>
    [global::System.Obsolete]
    [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"scaled_volume")]
    public ulong ScaledVolume
    {
      get { return _scaled_volume ?? default(ulong); }
      set { _scaled_volume = value; }
    }
    public bool ShouldSerializeScaledVolume() => _scaled_volume != null;
    public void ResetScaledVolume() => _scaled_volume = null;

    /// <summary>
    /// This is a reference type with no ShouldSerialize method, so a null value means the field is
    /// left out of the output.
    /// </summary>
    private global::Cqg.Decimal _volume;
    [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name=@"volume")]
    public global::Cqg.Decimal Volume
    {
      get { return _volume; }
      set { _volume = value; }
    }
    /// <summary>
    /// Members are identified on the wire by field number, not declaration order, so field 6 placed
    /// after 5 and 7 has no effect.
    /// </summary>
    private uint? _obsolete_discretionary_offset;
    [global::System.Obsolete]
    [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name=@"obsolete_discretionary_offset")]
    public uint ObsoleteDiscretionaryOffset
    {
      get { return _obsolete_discretionary_offset ?? default(uint); }
      set { _obsolete_discretionary_offset = value; }
    }
    public bool ShouldSerializeObsoleteDiscretionaryOffset() => _obsolete_discretionary_offset != null;
    public void ResetObsoleteDiscretionaryOffset() => _obsolete_discretionary_offset = null;

    /// <summary>
    /// Each value equals the wire number of its named proto constant, for example
    /// OPERATION_MOVE_TO_PRICE is 4.
    /// </summary>
    [global::ProtoBuf.ProtoContract()]
    public enum Operation
    {
            
      [global::ProtoBuf.ProtoEnum(Name=@"OPERATION_INSERT")]
      OperationInsert = 0,
      [global::ProtoBuf.ProtoEnum(Name=@"OPERATION_REMOVE")]
      OperationRemove = 1,
      [global::ProtoBuf.ProtoEnum(Name=@"OPERATION_MODIFY")]
      OperationModify = 2,
      [global::ProtoBuf.ProtoEnum(Name=@"OPERATION_MOVE_FROM_PRICE")]
      OperationMoveFromPrice = 3,
      [global::ProtoBuf.ProtoEnum(Name=@"OPERATION_MOVE_TO_PRICE")]
      OperationMoveToPrice = 4
    }

    private global::ProtoBuf.IExtension _extensionData;
  }

  [global::ProtoBuf.ProtoContract()]
  public class ExchangeSpecificMarketState : global::ProtoBuf.IExtensible {
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref _extensionData, createIfMissing);
    private string _tag;
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"tag"), global::System.ComponentModel.DefaultValue("")]
    public string Tag
    {
      // An unset tag reads as an empty string. ShouldSerializeTag checks the backing field, so
      // explicitly assigning "" still writes field 1, while leaving it unset does not.
      get { return _tag ?? string.Empty; }
      set { _tag = value; }
    }
    public bool ShouldSerializeTag() => _tag != null;
    public void ResetTag() => _tag = null;

    private string _value;
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"value"), global::System.ComponentModel.DefaultValue("")]
    public string Value
    {
      // Same empty-string fallback and presence rule as Tag, applied to field 2.
      get { return _value ?? string.Empty; }
      set { _value = value; }
    }
    public bool ShouldSerializeValue() => _value != null;
    public void ResetValue() => _value = null;
    /// <summary>
    /// Holds fields from the wire that match no member here, so they can be written back out
    /// unchanged.
    /// </summary>
    private global::ProtoBuf.IExtension _extensionData;
  }
}
