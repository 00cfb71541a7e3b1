#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

namespace MarketData2 {

  [global::ProtoBuf.ProtoContract()]
  public class MarketDataSubscription : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// Holds fields whose numbers this class does not declare, so a message read and written again
    /// keeps them.
    /// </summary>
    private global::ProtoBuf.IExtension extensionData;
    private uint contractId_;
    private uint? requestId_;
    private uint level_;
    private bool? includePastMarketValues_;
    private long? reserved1_;
    private bool? includePastQuotes_;
    private bool? obsoleteIncludeDiscretionaryQuotes_;
    private bool? includeSessionMarketValues_;
    private bool? includeYields_;
    private bool? includeSourcePrices_;
    private bool? includeRequestsForQuotation_;
    private bool? includeTradeAttributes_;
    private bool? includeMarketState_;
    private bool? includeOffMarketTrades_;
    private string contributorId_;
    private bool? includeCurrencyRate_;

    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) {
      return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionData, createIfMissing);
    }

    /// <summary>
    /// Required with no nullable backing field, so the field is always written, even when the value
    /// is 0; there is no way to mark it as unset.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, Name = @"contract_id", IsRequired = true)]
    public uint ContractId {
      get {return contractId_;}
      set {
        contractId_ = value;
      }
    }

    /// <summary>
    /// Field number 14 is placed among the low numbers in the source; the wire order follows the
    /// numbers, not the declaration order. Keep every number unchanged, since peers match fields by
    /// number only.
    /// </summary>
    [global::ProtoBuf.ProtoMember(14, Name = @"request_id")]
    public uint RequestId {
      // Reading an unset value gives 0, the same as an explicit 0; use ShouldSerializeRequestId to
      // tell the two apart.
      get { return requestId_ ?? 0; }
      set {
        requestId_ = value;
      }
    }
    /// <summary>Gets whether the "request_id" field is set</summary>
    public bool ShouldSerializeRequestId() => requestId_ != null;
    /// <summary>Clears the value of the "request_id" field</summary>
    public void ResetRequestId() => requestId_ = null;

    /// <summary>
    /// Typed as uint, not as the nested Level enum, so any number reaches the wire unchanged;
    /// values outside the Level list are neither rejected nor mapped. Required: protobuf-net writes
    /// it even when zero.
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, IsRequired = true)]
    public uint level {
      get {return level_;}
      set {
        level_ = value;
      }
    }

    [global::ProtoBuf.ProtoMember(3, Name = @"include_past_market_values")]
    public bool IncludePastMarketValues {
      // Each optional flag reads false when unset, but only a value that was assigned (even false)
      // is sent; ResetX returns it to unset so nothing goes out.
      get { return includePastMarketValues_ ?? false; }
      set {
        includePastMarketValues_ = value;
      }
    }
    /// <summary>Gets whether the "include_past_market_values" field is set</summary>
    public bool ShouldSerializeIncludePastMarketValues() => includePastMarketValues_ != null;
    /// <summary>Clears the value of the "include_past_market_values" field</summary>
    public void ResetIncludePastMarketValues() => includePastMarketValues_ = null;

    /// <summary>
    /// ZigZag encoding keeps small negative values short on the wire; changing the DataFormat
    /// changes the bytes and breaks peers that read this field.
    /// </summary>
    [global::ProtoBuf.ProtoMember(4, Name = @"reserved1", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    public long Reserved1 {
      get { return reserved1_ ?? 0L; }
      set {
        reserved1_ = value;
      }
    }
    /// <summary>Gets whether the "reserved1" field is set</summary>
    public bool ShouldSerializeReserved1() => reserved1_ != null;
    /// <summary>Clears the value of the "reserved1" field</summary>
    public void ResetReserved1() => reserved1_ = null;

    [global::ProtoBuf.ProtoMember(5, Name = @"include_past_quotes")]
    public bool IncludePastQuotes {
      get { return includePastQuotes_ ?? false; }
      set {
        includePastQuotes_ = value;
      }
    }
    /// <summary>Gets whether the "include_past_quotes" field is set</summary>
    public bool ShouldSerializeIncludePastQuotes() => includePastQuotes_ != null;
    /// <summary>Clears the value of the "include_past_quotes" field</summary>
    public void ResetIncludePastQuotes() => includePastQuotes_ = null;

    /// <summary>
    /// Still mapped to field 6 so old senders stay readable; marked obsolete to warn callers in C#,
    /// but setting it still puts it on the wire.
    /// </summary>
    [global::ProtoBuf.ProtoMember(6, Name = @"obsolete_include_discretionary_quotes")]
    [global::System.ObsoleteAttribute]
    public bool ObsoleteIncludeDiscretionaryQuotes {
      get { return obsoleteIncludeDiscretionaryQuotes_ ?? false; }
      set {
        obsoleteIncludeDiscretionaryQuotes_ = value;
      }
    }
    /// <summary>Gets whether the "obsolete_include_discretionary_quotes" field is set</summary>
    public bool ShouldSerializeObsoleteIncludeDiscretionaryQuotes() => obsoleteIncludeDiscretionaryQuotes_ != null;
    /// <summary>Clears the value of the "obsolete_include_discretionary_quotes" field</summary>
    public void ResetObsoleteIncludeDiscretionaryQuotes() => obsoleteIncludeDiscretionaryQuotes_ = null;

    /// <summary>
    /// Field 9 is declared before 8; the serializer orders by number, so moving declarations has no
    /// effect on the wire.
    /// </summary>
    [global::ProtoBuf.ProtoMember(9, Name = @"include_session_market_values")]
    public bool IncludeSessionMarketValues {
      get { return includeSessionMarketValues_ ?? false; }
      set {
        includeSessionMarketValues_ = value;
      }
    }
    /// <summary>Gets whether the "include_session_market_values" field is set</summary>
    public bool ShouldSerializeIncludeSessionMarketValues() => includeSessionMarketValues_ != null;
    /// <summary>Clears the value of the "include_session_market_values" field</summary>
    public void ResetIncludeSessionMarketValues() => includeSessionMarketValues_ = null;

    [global::ProtoBuf.ProtoMember(8, Name = @"include_yields")]
    public bool IncludeYields {
      get { return includeYields_ ?? false; }
      set {
        includeYields_ = value;
      }
    }
    /// <summary>Gets whether the "include_yields" field is set</summary>
    public bool ShouldSerializeIncludeYields() => includeYields_ != null;
    /// <summary>Clears the value of the "include_yields" field</summary>
    public void ResetIncludeYields() => includeYields_ = null;

    [global::ProtoBuf.ProtoMember(10, Name = @"include_source_prices")]
    public bool IncludeSourcePrices {
      get { return includeSourcePrices_ ?? false; }
      set {
        includeSourcePrices_ = value;
      }
    }
    /// <summary>Gets whether the "include_source_prices" field is set</summary>
    public bool ShouldSerializeIncludeSourcePrices() => includeSourcePrices_ != null;
    /// <summary>Clears the value of the "include_source_prices" field</summary>
    public void ResetIncludeSourcePrices() => includeSourcePrices_ = null;

    [global::ProtoBuf.ProtoMember(11, Name = @"include_requests_for_quotation")]
    public bool IncludeRequestsForQuotation {
      get { return includeRequestsForQuotation_ ?? false; }
      set {
        includeRequestsForQuotation_ = value;
      }
    }
    /// <summary>Gets whether the "include_requests_for_quotation" field is set</summary>
    public bool ShouldSerializeIncludeRequestsForQuotation() => includeRequestsForQuotation_ != null;
    /// <summary>Clears the value of the "include_requests_for_quotation" field</summary>
    public void ResetIncludeRequestsForQuotation() => includeRequestsForQuotation_ = null;

    [global::ProtoBuf.ProtoMember(12, Name = @"include_trade_attributes")]
    public bool IncludeTradeAttributes {
      get { return includeTradeAttributes_ ?? false; }
      set {
        includeTradeAttributes_ = value;
      }
    }
    /// <summary>Gets whether the "include_trade_attributes" field is set</summary>
    public bool ShouldSerializeIncludeTradeAttributes() => includeTradeAttributes_ != null;
    /// <summary>Clears the value of the "include_trade_attributes" field</summary>
    public void ResetIncludeTradeAttributes() => includeTradeAttributes_ = null;

    [global::ProtoBuf.ProtoMember(13, Name = @"include_market_state")]
    public bool IncludeMarketState {
      get { return includeMarketState_ ?? false; }
      set {
        includeMarketState_ = value;
      }
    }
    /// <summary>Gets whether the "include_market_state" field is set</summary>
    public bool ShouldSerializeIncludeMarketState() => includeMarketState_ != null;
    /// <summary>Clears the value of the "include_market_state" field</summary>
    public void ResetIncludeMarketState() => includeMarketState_ = null;

    [global::ProtoBuf.ProtoMember(15, Name = @"include_off_market_trades")]
    public bool IncludeOffMarketTrades {
      get { return includeOffMarketTrades_ ?? false; }
      set {
        includeOffMarketTrades_ = value;
      }
    }
    /// <summary>Gets whether the "include_off_market_trades" field is set</summary>
    public bool ShouldSerializeIncludeOffMarketTrades() => includeOffMarketTrades_ != null;
    /// <summary>Clears the value of the "include_off_market_trades" field</summary>
    public void ResetIncludeOffMarketTrades() => includeOffMarketTrades_ = null;

    /// <summary>
    /// Both DefaultValue("") and the null check apply: assigning "" still counts as set and is
    /// sent, while null is left out and reads back as "".
    /// </summary>
    [global::ProtoBuf.ProtoMember(7, Name = @"contributor_id")]
    [global::System.ComponentModel.DefaultValue("")]
    public string ContributorId {
      // Never returns null to callers, even after ResetContributorId.
      get { return contributorId_ ?? ""; }
      set {
        contributorId_ = value;
      }
    }
    /// <summary>Gets whether the "contributor_id" field is set</summary>
    public bool ShouldSerializeContributorId() => contributorId_ != null;
    /// <summary>Clears the value of the "contributor_id" field</summary>
    public void ResetContributorId() => contributorId_ = null;

    [global::ProtoBuf.ProtoMember(16, Name = @"include_currency_rate")]
    public bool IncludeCurrencyRate {
      get { return includeCurrencyRate_ ?? false; }
      set {
        includeCurrencyRate_ = value;
      }
    }
    /// <summary>Gets whether the "include_currency_rate" field is set</summary>
    public bool ShouldSerializeIncludeCurrencyRate() => includeCurrencyRate_ != null;
    /// <summary>Clears the value of the "include_currency_rate" field</summary>
    public void ResetIncludeCurrencyRate() => includeCurrencyRate_ = null;

    /// <summary>
    /// Numbers are not in depth order: the trade levels run 1 to 4, then 7 for detailed depth of
    /// market, while 5 and 6 are settlement-only and end-of-day. Do not compare levels with
    /// less-than to mean "less data".
    /// </summary>
    [global::ProtoBuf.ProtoContract()]
    public enum Level {
      [global::ProtoBuf.ProtoEnum(Name=@"LEVEL_NONE")]
      LevelNone = 0,
      [global::ProtoBuf.ProtoEnum(Name=@"LEVEL_SETTLEMENTS")]
      LevelSettlements = 5,
      [global::ProtoBuf.ProtoEnum(Name=@"LEVEL_END_OF_DAY")]
      LevelEndOfDay = 6,
      [global::ProtoBuf.ProtoEnum(Name=@"LEVEL_TRADES")]
      LevelTrades = 1,
      [global::ProtoBuf.ProtoEnum(Name=@"LEVEL_TRADES_BBA")]
      LevelTradesBba = 2,
      [global::ProtoBuf.ProtoEnum(Name=@"LEVEL_TRADES_BBA_VOLUMES")]
      LevelTradesBbaVolumes = 3,
      [global::ProtoBuf.ProtoEnum(Name=@"LEVEL_TRADES_BBA_DOM")]
      LevelTradesBbaDom = 4,
      [global::ProtoBuf.ProtoEnum(Name=@"LEVEL_TRADES_BBA_DETAILED_DOM")]
      LevelTradesBbaDetailedDom = 7,
    }

  }

}

#endregion
