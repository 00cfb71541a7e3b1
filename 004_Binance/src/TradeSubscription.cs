/*
 * Builds the request text for one symbol's trade subscription; SubscriptionMessage turns that text
 * into the outgoing message and parses replies into TradeData wrapped in a TradeMessage, using
 * TradeConverter for deserialization.
 */
using System;
using System.Text;
using BRARIVIA.Binance.WebSocket.Common;
using BRARIVIA.Binance.WebSocket.Model;
using BRARIVIA.Binance.SystemMessages;
using Utils.Common;
using OBVENO.DataFeedsCore;
using Newtonsoft.Json;

internal sealed class TradeSubscription : SubscriptionMessage<TradeConverter, TradeMessage, TradeData>
{
	private string symbol;

	public string GetSymbol() => this.symbol;

	public void SetSymbol(string e) => this.symbol = e;

	protected override void AppendMessage(StringBuilder e)
	{
		// A blank symbol is rejected before any text is written to the builder.
		if (StringExtensions.IsNullOrWhiteSpace(this.GetSymbol()))
			throw new ArgumentNullException(ResourceStrings.GetString(-1823746082));
		base.AppendMessage(e);
		var builder = e;
		// Writes the symbol, then a fixed resource string after it.
		builder.Append($"{this.GetSymbol()}{ResourceStrings.GetString(-1823746262)}");
	}
}
