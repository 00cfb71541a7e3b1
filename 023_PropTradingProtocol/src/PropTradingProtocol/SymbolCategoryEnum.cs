namespace PropTradingProtocol;

/// <summary>
/// Category of a contract in ContractReqMsg and ContractRespMsg. The connector asks by FeedSymbol
/// and leaves the category at its default, so no value is named here; the wire carries the number.
/// </summary>
[global::ProtoBuf.ProtoContract()]
public enum SymbolCategoryEnum
{
}
