/*
 * Describes a time-bar request as a protobuf-net message: a required contract id, bar unit and
 * start time, plus an optional unit count, end time, settlement flag, continuation parameters and
 * list of tick types. Optional scalars use the same nullable-field, ShouldSerialize and Reset
 * pattern, so an unset value reads as its default and is not written.
 */
namespace Historical2
{
  [global::ProtoBuf.ProtoContract()]
  public class TimeBarParameters : global::ProtoBuf.IExtensible
  {
    private global::ProtoBuf.IExtension extensionObject;
    /// <summary>
    /// Contract id, bar unit and start time are required tags and are always written, even when
    /// zero.
    /// </summary>
    private uint _contract_id;
    private uint _bar_unit;
    private uint? _unit_number;
    private long _from_utc_time;
    private long? _to_utc_time;
    private bool? _use_settlements;
    private ContinuationParameters _continuation_parameters;
    private uint[] _tick_types;

    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        => global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"contract_id")]
    public uint ContractId
    {
      get => this._contract_id;
      set => this._contract_id = value;
    }

    /// <summary>
    /// With no Name given, protobuf-net uses the member name bar_unit. The value is a plain uint,
    /// so code that uses the nested BarUnit enum has to cast between the two.
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, IsRequired = true)]
    public uint bar_unit
    {
      get => this._bar_unit;
      set => this._bar_unit = value;
    }

    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"unit_number")]
    public uint UnitNumber
    {
      // Reads 0 when the unit number was never set; ShouldSerializeUnitNumber shows whether 0 was
      // actually given.
      get => this._unit_number ?? default;
      set => this._unit_number = value;
    }

    public bool ShouldSerializeUnitNumber() => this._unit_number != null;

    public void ResetUnitNumber() => this._unit_number = default;

    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name = @"from_utc_time", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    public long FromUtcTime
    {
      get => this._from_utc_time;
      set => this._from_utc_time = value;
    }

    /// <summary>
    /// Optional and ZigZag-encoded like FromUtcTime. ResetToUtcTime makes it absent, so tag 5 is
    /// left out of the message.
    /// </summary>
    [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"to_utc_time", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    public long ToUtcTime
    {
      get => this._to_utc_time ?? default;
      set => this._to_utc_time = value;
    }

    public bool ShouldSerializeToUtcTime() => this._to_utc_time != null;

    public void ResetToUtcTime() => this._to_utc_time = default;

    [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"use_settlements")]
    public bool UseSettlements
    {
      // An absent flag reads as false, the same value as an explicit false; only
      // ShouldSerializeUseSettlements tells the two apart.
      get => this._use_settlements ?? default;
      set => this._use_settlements = value;
    }

    public bool ShouldSerializeUseSettlements() => this._use_settlements != null;

    public void ResetUseSettlements() => this._use_settlements = default;

    [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name = @"continuation_parameters")]
    public ContinuationParameters ContinuationParameters
    {
      get => this._continuation_parameters;
      set => this._continuation_parameters = value;
    }

    /// <summary>
    /// A repeated field with no presence methods. A null array writes no tag 8 entries, and each
    /// element of a non-null array is written in order.
    /// </summary>
    [global::ProtoBuf.ProtoMember(8, Name = @"tick_types")]
    public uint[] TickTypes
    {
      get => this._tick_types;
      set => this._tick_types = value;
    }

    /// <summary>
    /// Values run from 1 for year down to 8 for minute, from coarsest to finest unit. Zero has no
    /// member, so a bar_unit of 0 matches none of these.
    /// </summary>
    [global::ProtoBuf.ProtoContract()]
    public enum BarUnit
    {
            
      [global::ProtoBuf.ProtoEnum(Name = @"BAR_UNIT_YEAR")]
      BarUnitYear = 1,
            
      [global::ProtoBuf.ProtoEnum(Name = @"BAR_UNIT_SEMI_ANNUAL")]
      BarUnitSemiAnnual = 2,
            
      [global::ProtoBuf.ProtoEnum(Name = @"BAR_UNIT_QUARTER")]
      BarUnitQuarter = 3,
            
      [global::ProtoBuf.ProtoEnum(Name = @"BAR_UNIT_MONTH")]
      BarUnitMonth = 4,
            
      [global::ProtoBuf.ProtoEnum(Name = @"BAR_UNIT_WEEK")]
      BarUnitWeek = 5,
            
      [global::ProtoBuf.ProtoEnum(Name = @"BAR_UNIT_DAY")]
      BarUnitDay = 6,
            
      [global::ProtoBuf.ProtoEnum(Name = @"BAR_UNIT_HOUR")]
      BarUnitHour = 7,
            
      [global::ProtoBuf.ProtoEnum(Name = @"BAR_UNIT_MIN")]
      BarUnitMin = 8,
    }
  
  }

}
