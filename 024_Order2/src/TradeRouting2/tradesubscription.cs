/*
 * A protobuf-net message for turning a trade subscription on or off, with its scope, target and
 * matching options. Most optional fields pair a nullable backing field with a ShouldSerialize
 * method, which protobuf-net checks before writing, and a Reset method that clears the value. So a
 * field explicitly set to its default is still sent, while an untouched one stays off the wire.
 * The nested enums name numbers, but the properties are plain uint.
 */
using System.ComponentModel;
using TradeRouting2;

namespace TradeRouting2 {
  [global::ProtoBuf.ProtoContract()]
  public class TradeSubscription : global::ProtoBuf.IExtensible {
    private global::ProtoBuf.IExtension __pbn__extensionData;
    /// <summary>
    /// Required fields are written on every serialization, even when zero, so a receiver always
    /// gets an id.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"id")]
    public uint Id { get; set; }
    /// <summary>
    /// Repeated field: each element is written as its own entry, and a null or empty array writes
    /// nothing.
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, Name = @"subscription_scopes")]
    public uint[] SubscriptionScopes { get; set; }

    /// <summary>
    /// Null means never set. The public getter hides that by returning 0, so only
    /// ShouldSerializepublication_type can tell an unset value from an explicit 0.
    /// </summary>
    private uint? _publication_type;

    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"publication_type")]
    public uint publication_type {
      get { return _publication_type ?? default(uint); }
      set { _publication_type = value; }
    }

    /// <summary>
    /// protobuf-net finds this method by the pattern ShouldSerialize plus the property name, and
    /// skips field 3 when it returns false. Renaming the property without renaming this method
    /// breaks that link.
    /// </summary>
    public bool ShouldSerializepublication_type() => _publication_type != null;

    /// <summary>
    /// Returns the field to unset, so the next serialization omits field 3 and the getter yields 0.
    /// </summary>
    public void Resetpublication_type() => _publication_type = null;

    private uint? _account_id;

    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"account_id")]
    public uint AccountId {
      get { return _account_id ?? default(uint); }
      set { _account_id = value; }
    }

    public bool ShouldSerializeAccountId() => _account_id != null;

    public void ResetAccountId() => _account_id = null;

    /// <summary>
    /// Here the null check is on the string reference itself. Assigning an empty string makes the
    /// field present and written as empty, while null leaves it out.
    /// </summary>
    private string _sales_series_number;

    [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"sales_series_number", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [DefaultValue("")]
    public string SalesSeriesNumber {
      get { return _sales_series_number ?? string.Empty; }
      set { _sales_series_number = value; }
    }

    public bool ShouldSerializeSalesSeriesNumber() => _sales_series_number != null;

    public void ResetSalesSeriesNumber() => _sales_series_number = null;

    private uint? _brokerage_id;

    [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"brokerage_id")]
    public uint BrokerageId {
      get { return _brokerage_id ?? default(uint); }
      set { _brokerage_id = value; }
    }

    public bool ShouldSerializeBrokerageId() => _brokerage_id != null;

    public void ResetBrokerageId() => _brokerage_id = null;

    [global::ProtoBuf.ProtoMember(7, IsRequired = true, Name = @"subscribe")]
    public bool Subscribe { get; set; }

    private long? _last_order_update_utc_time;

    /// <summary>
    /// ZigZag maps signed values to unsigned ones before varint coding, so small negative values
    /// stay short: -1 becomes 1 and 1 becomes 2.
    /// </summary>
    [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name = @"last_order_update_utc_time", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    [global::System.Obsolete]
    public long LastOrderUpdateUtcTime {
      get { return _last_order_update_utc_time ?? default(long); }
      set { _last_order_update_utc_time = value; }
    }
    public bool ShouldSerializeLastOrderUpdateUtcTime() => _last_order_update_utc_time != null;
    public void ResetLastOrderUpdateUtcTime() => _last_order_update_utc_time = null;

    /// <summary>
    /// A nullable DateTime written as the well-known Timestamp message. It needs no ShouldSerialize
    /// method because protobuf-net omits a null. Tag 14 sits between 8 and 9 in the class, but the
    /// tag number, not the position, identifies the field.
    /// </summary>
    [global::ProtoBuf.ProtoMember(14, IsRequired = false, Name = @"last_order_update_utc_timestamp", DataFormat = global::ProtoBuf.DataFormat.WellKnown)]
    public global::System.DateTime? LastOrderUpdateUtcTimestamp { get; set; }

    /// <summary>
    /// Example: setting SkipOrdersSnapshot to false stores false, so
    /// ShouldSerializeSkipOrdersSnapshot returns true and false is written. After
    /// ResetSkipOrdersSnapshot nothing is written, though the getter still reads false.
    /// </summary>
    private bool? _skip_orders_snapshot;

    [global::ProtoBuf.ProtoMember(9, IsRequired = false, Name = @"skip_orders_snapshot", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public bool SkipOrdersSnapshot {
      get { return _skip_orders_snapshot ?? default(bool); }
      set { _skip_orders_snapshot = value; }
    }

    public bool ShouldSerializeSkipOrdersSnapshot() => _skip_orders_snapshot != null;

    public void ResetSkipOrdersSnapshot() => _skip_orders_snapshot = null;

    private bool? _confirmed_positions_only;

    [global::ProtoBuf.ProtoMember(10, IsRequired = false, Name = @"confirmed_positions_only", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public bool ConfirmedPositionsOnly {
      get { return _confirmed_positions_only ?? default(bool); }
      set { _confirmed_positions_only = value; }
    }

    public bool ShouldSerializeConfirmedPositionsOnly() => _confirmed_positions_only != null;

    public void ResetConfirmedPositionsOnly() => _confirmed_positions_only = null;

    /// <summary>
    /// Holds the raw number, so a value outside the MatchingAlgorithm enum is kept and sent
    /// unchanged.
    /// </summary>
    private uint? _matching_algorithm;

    [global::ProtoBuf.ProtoMember(11, IsRequired = false, Name = @"matching_algorithm")]
    public uint matching_algorithm {
      get { return _matching_algorithm ?? default(uint); }
      set { _matching_algorithm = value; }
    }

    public bool ShouldSerializematching_algorithm() => _matching_algorithm != null;

    public void Resetmatching_algorithm() => _matching_algorithm = null;

    private bool? _match_intraday_first;

    [global::ProtoBuf.ProtoMember(12, IsRequired = false, Name = @"match_intraday_first", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public bool MatchIntradayFirst {
      get { return _match_intraday_first ?? default(bool); }
      set { _match_intraday_first = value; }
    }
    public bool ShouldSerializeMatchIntradayFirst() => _match_intraday_first != null;

    public void ResetMatchIntradayFirst() => _match_intraday_first = null;
    
    private uint? _historical_matching_algorithm;
    
    [global::ProtoBuf.ProtoMember(13, IsRequired = false, Name = @"historical_matching_algorithm")]
    public uint HistoricalMatchingAlgorithm {
      get { return _historical_matching_algorithm ?? default(uint); }
      set { _historical_matching_algorithm = value; }
    }
    public bool ShouldSerializeHistoricalMatchingAlgorithm() => _historical_matching_algorithm != null;

    public void ResetHistoricalMatchingAlgorithm() => _historical_matching_algorithm = null;

    private bool? _include_cross_orders;

    [global::ProtoBuf.ProtoMember(15, IsRequired = false, Name = @"include_cross_orders", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public bool IncludeCrossOrders {
      get { return _include_cross_orders ?? default(bool); }
      set { _include_cross_orders = value; }
    }

    public bool ShouldSerializeIncludeCrossOrders() => _include_cross_orders != null;

    public void ResetIncludeCrossOrders() => _include_cross_orders = null;

    /// <summary>
    /// A nested message; while the reference is null the field is not written.
    /// </summary>
    [global::ProtoBuf.ProtoMember(16, IsRequired = false, Name = @"order_snapshot_filter", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public OrderSnapshotFilter OrderSnapshotFilter { get; set; }

    /// <summary>
    /// Unknown fields met during deserialization are kept in __pbn__extensionData. protobuf-net
    /// calls this method to reach that store, creating it only when createIfMissing is true, so
    /// those fields survive a read-then-write round trip.
    /// </summary>
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

    [global::ProtoBuf.ProtoContract()]
    public enum PublicationType {      
      [global::ProtoBuf.ProtoEnum(Name = @"PUBLICATION_TYPE_ACCOUNT")]
      PublicationTypeAccount = 1,
      [global::ProtoBuf.ProtoEnum(Name = @"PUBLICATION_TYPE_SALES_SERIES")]
      PublicationTypeSalesSeries = 2,
      [global::ProtoBuf.ProtoEnum(Name = @"PUBLICATION_TYPE_BROKERAGE")]
      PublicationTypeBrokerage = 3,
      [global::ProtoBuf.ProtoEnum(Name = @"PUBLICATION_TYPE_ALL_AUTHORIZED")]
      PublicationTypeAllAuthorized = 4,
    }

    [global::ProtoBuf.ProtoContract()]
    public enum SubscriptionScope {      
      [global::ProtoBuf.ProtoEnum(Name = @"SUBSCRIPTION_SCOPE_ORDERS")]
      SubscriptionScopeOrders = 1,
      [global::ProtoBuf.ProtoEnum(Name = @"SUBSCRIPTION_SCOPE_POSITIONS")]
      SubscriptionScopePositions = 2,
      [global::ProtoBuf.ProtoEnum(Name = @"SUBSCRIPTION_SCOPE_COLLATERAL")]
      SubscriptionScopeCollateral = 3,
    }

    [global::ProtoBuf.ProtoContract()]
    public enum MatchingAlgorithm {      
      [global::ProtoBuf.ProtoEnum(Name = @"MATCHING_ALGORITHM_FIFO")]
      MatchingAlgorithmFifo = 1,
      [global::ProtoBuf.ProtoEnum(Name = @"MATCHING_ALGORITHM_HBHS")]
      MatchingAlgorithmHbhs = 2,
      [global::ProtoBuf.ProtoEnum(Name = @"MATCHING_ALGORITHM_LIFO")]
      MatchingAlgorithmLifo = 3,
    }

  }
}
