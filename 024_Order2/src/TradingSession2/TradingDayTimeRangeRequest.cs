/*
 * Defines a protobuf-net request for trading day time ranges of one session info id, with an
 * optional holiday flag, UTC time bounds and count. Each optional field keeps a nullable backing
 * value, so unset is distinct from zero or false; its ShouldSerialize method tells protobuf-net
 * whether to write it, and its Reset method makes it unset again.
 */
namespace TradingSession2;

using global::System;
using global::System.Collections.Generic;
using global::ProtoBuf;

[global::ProtoBuf.ProtoContract()]
public class TradingDayTimeRangeRequest : IExtensible
{
  /// <summary>
  /// Holds wire fields that match no member here, so they survive a decode and re-encode;
  /// protobuf-net creates it lazily when asked to.
  /// </summary>
  private IExtension extensionObject;

  IExtension IExtensible.GetExtensionObject(bool createIfMissing) => 
          Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);

  private int _session_info_id;
  /// <summary>
  /// ZigZag keeps small negative ids short on the wire: -1 encodes as 1 and 1 as 2.
  /// </summary>
  [global::ProtoBuf.ProtoMember(1, Name = @"session_info_id", DataFormat = global::ProtoBuf.DataFormat.ZigZag, IsRequired = true)]
  public int SessionInfoId
  {
    get => this._session_info_id;
    set => this._session_info_id = value;
  }

  private bool? _include_holidays;

  [global::ProtoBuf.ProtoMember(2, Name = @"include_holidays")]
  public bool IncludeHolidays
  {
    get => this._include_holidays ?? default(bool);
    set => this._include_holidays = value;
  }
  public bool ShouldSerializeIncludeHolidays() => this._include_holidays != null;
  public void ResetIncludeHolidays() => this._include_holidays = null;

  private long? _from_utc_time;
  [global::ProtoBuf.ProtoMember(3, Name = @"from_utc_time", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
  public long FromUtcTime
  {
    // An unset value reads as 0, but an assigned 0 is still written; after ResetFromUtcTime the
    // getter still gives 0 and the field is left out.
    get => this._from_utc_time ?? default(long);
    set => this._from_utc_time = value;
  }
  public bool ShouldSerializeFromUtcTime() => this._from_utc_time != null;
  public void ResetFromUtcTime() => this._from_utc_time = null;

  private long? _to_utc_time;
  [global::ProtoBuf.ProtoMember(4, Name = @"to_utc_time", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
  public long ToUtcTime
  {
    get => this._to_utc_time ?? default(long);
    set => this._to_utc_time = value;
  }
  public bool ShouldSerializeToUtcTime() => this._to_utc_time != null;
  public void ResetToUtcTime() => this._to_utc_time = null;

  private uint? _count;
  [global::ProtoBuf.ProtoMember(5, Name = @"count")]
  public uint Count
  {
    get => this._count ?? default(uint);
    set => this._count = value;
  }
  public bool ShouldSerializeCount() => this._count != null;
  public void ResetCount() => this._count = null;
}
