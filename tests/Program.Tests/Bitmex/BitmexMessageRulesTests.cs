/*
 * Checks two BitMEX connector pieces without a server. DepthBuilder keeps a per-symbol order book
 * from orderBookL2 updates, and WebSocketMessageConverter turns stream JSON into typed responses.
 * The depth test feeds one builder a fixed sequence of actions, so each step's result depends on
 * the state the earlier steps left.
 */
using System;
using System.Linq;
using BRARIVIA.Bitmex.SystemMessages;
using BRARIVIA.Bitmex.WebSocket.Common;
using BRARIVIA.Bitmex.WebSocket.V1.Book;
using Newtonsoft.Json;
using OBVENO.DataFeedsCore;
using Xunit;
using BookUpdate = BRARIVIA.Bitmex.WebSocket.V1.Book.Update;

namespace Program.Tests.Bitmex;

/// <summary>
/// Rules the BitMEX connector's jobs rest on, beyond what a run shows: the edges of its order book, and how its
/// message converter takes what the stream sends that is not table data.
/// </summary>
public sealed class BitmexMessageRulesTests
{
	[Fact]
	public void Depth_book_keeps_to_its_snapshot_and_its_own_symbol()
	{
		var builder = new DepthBuilder();
		var security = new Security { Code = "XBTUSD" };
		var time = new DateTime(2026, 12, 13, 10, 0, 0, DateTimeKind.Utc);
		static BookUpdate Book(OperationActions action, params Data[] data) => new BookUpdate { Action = action, Data = data };
		static string Text(System.Collections.Generic.IEnumerable<MarketDepth> depths) => string.Join(", ", depths.Select(d => $"{d.Type} {d.Volume}@{d.Price}"));

		// An insert before any Partial changes nothing: the book only starts from a snapshot.
		var beforeSnapshot = builder.Update(Book(OperationActions.Insert, new Data { Symbol = "XBTUSD", Id = 1, Side = "Buy", Size = 5, Price = 100 }), security, time);
		// The snapshot keeps only rows of the security's own symbol, so the ETHUSD row is dropped
		// and the book is Bid 10@100.
		var snapshot = builder.Update(Book(OperationActions.Partial,
			new Data { Symbol = "XBTUSD", Id = 1, Side = "Buy", Size = 10, Price = 100 },
			new Data { Symbol = "ETHUSD", Id = 2, Side = "Sell", Size = 3, Price = 50 }), security, time);
		// Updates and deletes of an id the book does not hold, and rows of another symbol, produce
		// no depth changes.
		var unknownUpdate = builder.Update(Book(OperationActions.Update, new Data { Symbol = "XBTUSD", Id = 7, Size = 1 }), security, time);
		var unknownDelete = builder.Update(Book(OperationActions.Delete, new Data { Symbol = "XBTUSD", Id = 7 }), security, time);
		var otherSymbol = builder.Update(Book(OperationActions.Update, new Data { Symbol = "ETHUSD", Id = 1, Size = 9 }), security, time);
		// An insert over a known id replaces its side, size and price. The next update changes
		// only the size, keeping Ask at 101.
		var insertOverKnown = builder.Update(Book(OperationActions.Insert, new Data { Symbol = "XBTUSD", Id = 1, Side = "Sell", Size = 4, Price = 101 }), security, time);
		var update = builder.Update(Book(OperationActions.Update, new Data { Symbol = "XBTUSD", Id = 1, Size = 2 }), security, time);

		Assert.Empty(beforeSnapshot);
		Assert.Equal("Bid 10@100", Text(snapshot));
		Assert.All(snapshot, d => Assert.Equal((security, time), (d.Security, d.Time)));
		Assert.Empty(unknownUpdate);
		Assert.Empty(unknownDelete);
		Assert.Empty(otherSymbol);
		Assert.Equal("Ask 4@101", Text(insertOverKnown));
		Assert.Equal("Ask 2@101", Text(update));
		// MessageSymbols lists each symbol once, in first-seen order.
		Assert.Equal(new[] { "XBTUSD", "ETHUSD" }, builder.MessageSymbols(Book(OperationActions.Update, new Data { Symbol = "XBTUSD" }, new Data { Symbol = "ETHUSD" }, new Data { Symbol = "XBTUSD" })));
	}

	[Fact]
	public void Stream_messages_that_are_no_table_data()
	{
		var converter = new WebSocketMessageConverter();
		// Only registered tables are decoded: the book's Channel is registered here, while funding
		// below is not.
		converter.RegisterTable(new Channel());
		BaseResponse Read(string json) => JsonConvert.DeserializeObject<BaseResponse>(json, converter);

		var info = Assert.IsType<InfoMessage>(Read("""{"info":"Welcome to the BitMEX Realtime API.","version":"2.0.0"}"""));
		var status = Assert.IsType<StatusMessage>(Read("""{"status":400,"error":"Unknown table: foo","meta":{},"request":{"op":"subscribe","args":["foo"]}}"""));
		var error = Assert.IsType<ErrorMessage>(Read("""{"error":"Not authenticated."}"""));
		var auth = Assert.IsType<AuthenticationResponse>(Read("""{"success":true,"request":{"op":"authKey","args":["k",1,"s"]}}"""));
		// A reply with success false and data of an unregistered table both read as null, not as a
		// message.
		var refused = Read("""{"success":false,"request":{"op":"subscribe","args":["x"]}}""");
		var unregistered = Read("""{"table":"funding","action":"partial","data":[]}""");
		// JSON of no known shape and a known table with an unreadable action both become
		// WarningMessage. The first has a message and no exception; the second carries the parse
		// exception.
		var unknown = Assert.IsType<WarningMessage>(Read("""{"ping":1}"""));
		var unreadable = Assert.IsType<WarningMessage>(Read("""{"table":"orderBookL2","action":"replace","data":[]}"""));

		Assert.Equal((MessageChannelTypes.Info, "Welcome to the BitMEX Realtime API."), (info.ChannelType, info.Info));
		Assert.Equal((MessageChannelTypes.Status, 400, "Unknown table: foo"), (status.ChannelType, status.Status, status.Message));
		Assert.Equal((MessageChannelTypes.Error, "Not authenticated."), (error.ChannelType, error.Message));
		Assert.True(auth.RequestSuccess);
		Assert.Null(refused);
		Assert.Null(unregistered);
		Assert.Equal("Unknown response type: {\"ping\":1} Name reader is dynamic json object used", unknown.Message);
		Assert.Null(unknown.Exception);
		Assert.Equal("Error from parsing, body: ", unreadable.Message);
		Assert.NotNull(unreadable.Exception);
	}
}
