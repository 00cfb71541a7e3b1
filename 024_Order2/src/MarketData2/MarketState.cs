/*
 * Holds a trading state and a repeated list of exchange-specific state entries as a protobuf-net
 * message, and keeps unrecognized wire fields in the extension store. The list has no setter, so
 * callers fill it in place.
 */
namespace MarketData2;

[global::ProtoBuf.ProtoContract]
public class MarketState : global::ProtoBuf.IExtensible
{
	private global::ProtoBuf.IExtension _extensionData;
	private TradingState _tradingState;
	/// <summary>
	/// Readonly and initialized here, so ExchangeSpecifics is never null and deserialization
	/// appends to this one instance.
	/// </summary>
	private readonly global::System.Collections.Generic.List<ExchangeSpecificMarketState> _exchangeSpecifics = new global::System.Collections.Generic.List<ExchangeSpecificMarketState>();

	public MarketState() { }

	global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		=> global::ProtoBuf.Extensible.GetExtensionObject(ref _extensionData, createIfMissing);

	[global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"trading_state", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
	public TradingState TradingState
	{
		get => _tradingState;
		set => _tradingState = value;
	}

	[global::ProtoBuf.ProtoMember(2, Name = @"exchange_specifics", DataFormat = global::ProtoBuf.DataFormat.Default)]
	public global::System.Collections.Generic.List<ExchangeSpecificMarketState> ExchangeSpecifics => _exchangeSpecifics;
}
