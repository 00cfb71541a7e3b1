/*
 * Builds the request text for one symbol's book ticker subscription; SubscriptionMessage turns
 * that text into the outgoing message and parses replies into BookTickerData wrapped in a
 * BookTickerMessage.
 */
using System;
using System.Text;
using Utils.Common;
using BRARIVIA.Binance.WebSocket.Common;
using BRARIVIA.Binance.WebSocket.Model;
using BRARIVIA.Binance.SystemMessages;

internal sealed class BookTickerSubscription : SubscriptionMessage<BookTickerConverter, BookTickerMessage, BookTickerData>
{
	private string symbol;

	public string GetSymbol() => this.symbol;

	public void SetSymbol(string e) => this.symbol = e;

	protected override void AppendMessage(StringBuilder e)
	{
		// Checked before anything is appended, so a null, empty or whitespace symbol yields no
		// partial request text.
		if (StringExtensions.IsNullOrWhiteSpace(this.GetSymbol()))
			throw new ArgumentNullException(ResourceStrings.GetString(-1823746082));
		base.AppendMessage(e);
		var builder = e;
		// The symbol comes first and is followed by a fixed resource string.
		builder.Append($"{this.GetSymbol()}{ResourceStrings.GetString(-1823746101)}");
	}
}
