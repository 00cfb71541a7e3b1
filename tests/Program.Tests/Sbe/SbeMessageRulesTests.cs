/*
 * Encodes SBE messages into a DirectBuffer and decodes them again, and checks the header fields,
 * the fixed blocks, the repeating groups and the length-prefixed texts. It also checks decimals as
 * mantissa and exponent, the header decoder driven by tokens, and an SbeSession that splits a TCP
 * stream into whole messages. The Header helper writes the message header at offset 0 after the
 * body is encoded, so its TotalLength can come from the body's size. The last test maps an order's
 * expiry to the time in force it is sent with.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using BRARIVIA.Sbe;
using BRARIVIA.Sbe.Base;
using BRARIVIA.Sbe.IR;
using BRARIVIA.Sbe.Messages;
using BRARIVIA.Sbe.OTF;
using OBVENO.DataFeedsCore;
using Utils.Common;
using SbeOrderReport = BRARIVIA.Sbe.Messages.OrderReport;
using Xunit;
using SecType = BRARIVIA.Sbe.Messages.SecType;
using TimeInForce = BRARIVIA.Sbe.Messages.TimeInForce;

namespace Program.Tests.Sbe;

/// <summary>
/// The rules the SBE connector's jobs rest on: its messages encoded and decoded again as the connector and the
/// server helper do it (header, fixed texts, groups, length-prefixed texts), its decimals, its header decoder, its
/// session's reading of whole messages and the time in force an order is sent with.
/// </summary>
public sealed class SbeMessageRulesTests
{
	/// <summary>
	/// Wraps the header at offset 0 and sets every field. TotalLength counts only the body, not the
	/// header itself, and the cast to ushort cuts off any size above 65535.
	/// </summary>
	private static MessageHeader Header(DirectBuffer buffer, ushort blockLength, ushort templateId, int size)
	{
		var header = new MessageHeader();
		header.Wrap(buffer, 0, 0);
		header.BlockLength = blockLength;
		header.TemplateId = templateId;
		header.SchemaId = SbeHelper.SCHEMAL_ID;
		header.Version = SbeHelper.VERSION;
		header.TotalLength = (ushort)size;
		return header;
	}

	[Fact]
	public void An_order_report_decodes_as_it_was_encoded_texts_after_the_fixed_block()
	{
		var oco = "oco-7".ToBytes();
		var comment = "by test".ToBytes();
		// The buffer is exactly header plus fixed block plus the two texts, with one length byte
		// for each text. That is where the 2 comes from.
		var buffer = new DirectBuffer(MessageHeader.Size + SbeOrderReport.BLOCK_LENGTH + 2 + oco.Length + comment.Length);
		var report = new SbeOrderReport();
		report.WrapForEncode(buffer, MessageHeader.Size);
		report.AccountId = 3;
		report.SecurityId = 42;
		report.ExtId = 77;
		report.OrderId = 9;
		// The side and state are the platform's enum values cast through byte, not values from a
		// separate wire table.
		report.Side = (Side)(byte)OrderDirections.Sell;
		report.State = (OrdState)(byte)OrderStates.Active;
		report.Price = 101.25;
		report.LeavesQty = 4;
		report.SetOCOGroup(oco, 0, oco.Length);
		report.SetComment(comment, 0, comment.Length);
		// The header is written last, because report.Size is only known once both texts have been
		// set.
		Header(buffer, SbeOrderReport.BLOCK_LENGTH, SbeOrderReport.TEMPLATE_ID, report.Size);

		var header = new MessageHeader();
		header.Wrap(buffer, 0, 0);
		var decoded = new SbeOrderReport();
		// The decoder takes the block length from the header, so decoding does not rely on the
		// compiled BLOCK_LENGTH.
		decoded.WrapForDecode(buffer, SbeHelper.HEADER_LENGTH, header.BlockLength, header.Version);
		var text = new byte[128];
		// The texts are read in the order they were written, since each one starts where the one
		// before it ends. The getter returns the length it copied into text.
		var ocoText = text.GetString(decoded.GetOCOGroup(text, 0, text.Length));
		var commentText = text.GetString(decoded.GetComment(text, 0, text.Length));

		// With "oco-7" at 5 bytes and "by test" at 7, TotalLength is 2 + 5 + 7 + 75 = 89.
		Assert.Equal((41, 75, 2 + oco.Length + comment.Length + 75), (header.TemplateId, header.BlockLength, (int)header.TotalLength));
		Assert.Equal((3, 42L, 77L, 9L, 101.25, 4.0), (decoded.AccountId, decoded.SecurityId, decoded.ExtId, decoded.OrderId, decoded.Price, decoded.LeavesQty));
		// The wire carries the platform's own numbers for side and state.
		Assert.Equal((OrderDirections.Sell, OrderStates.Active), ((OrderDirections)decoded.Side, (OrderStates)decoded.State));
		Assert.Equal(("oco-7", "by test"), (ocoText, commentText));
		// The decoder's Limit ends exactly at the end of the buffer, so every byte that was
		// written was read.
		Assert.Equal(buffer.Capacity - MessageHeader.Size, decoded.Limit - MessageHeader.Size);
	}

	[Fact]
	public void A_security_list_group_gives_back_each_entry_and_its_texts_without_their_padding()
	{
		var securities = new[] { ("ES", "CME", SecType.Future, 0.25), ("EURUSD", "FX", SecType.Forex, 0.00001) };
		// The 8 is the fixed block that holds RequestId, and the 3 is the group's header, followed
		// by one fixed-size entry per security.
		var buffer = new DirectBuffer(MessageHeader.Size + 8 + 3 + securities.Length * SecurityList.NoRelatedSymGroup.SbeBlockLength);
		var list = new SecurityList();
		list.WrapForEncode(buffer, MessageHeader.Size);
		list.RequestId = 5;
		var group = list.NoRelatedSymCount(securities.Length);
		var id = 0;
		foreach (var (code, exchange, type, tick) in securities)
		{
			var entry = group.Next();
			entry.SecurityId = ++id;
			// Codes and exchanges are padded to 16 bytes. Decoding has to give them back without
			// that padding.
			entry.SetCode(code.ToBytes(16));
			entry.SetExchange(exchange.ToBytes(16));
			entry.Type = type;
			entry.TickSize = tick;
		}

		// Writing the group moved Limit to the end of the buffer, so the computed size matches
		// what was encoded.
		Assert.Equal(buffer.Capacity, list.Limit);
		var decoded = new SecurityList();
		decoded.WrapForDecode(buffer, MessageHeader.Size, 8, SbeHelper.VERSION);
		var read = new List<string>();
		var bytes = new byte[64];
		var entries = decoded.NoRelatedSym;
		while (entries.HasNext)
		{
			var e = entries.Next();
			read.Add($"{e.SecurityId} {bytes.GetString(e.GetCode(bytes))}-{bytes.GetString(e.GetExchange(bytes))} {e.Type} {e.TickSize}");
		}

		Assert.Equal(5UL, decoded.RequestId);
		// Double's ToString prints the 0.00001 tick as "1E-05".
		Assert.Equal(new[] { "1 ES-CME Future 0.25", "2 EURUSD-FX Forex 1E-05" }, read);
	}

	[Fact]
	public void A_session_hands_on_a_message_of_no_body_and_reads_the_next_one()
	{
		// Port 0 lets the system choose a free port. The client connects to the port the listener
		// actually got.
		using var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		using var client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
		client.Connect((IPEndPoint)listener.LocalEndpoint);
		var received = new List<(ushort, ushort)>();
		var two = new CountdownEvent(2);
		// The callback gets each whole message, header included, so it can read the header at
		// offset 0.
		var session = new SbeSession(listener.AcceptSocket(), (_, m) =>
		{
			var h = new MessageHeader();
			h.Wrap(m, 0, 0);
			lock (received)
				received.Add((h.TemplateId, h.TotalLength));
			two.Signal();
		});
		session.Start();

		var empty = new DirectBuffer(MessageHeader.Size);
		Header(empty, 0, Heartbeat.TEMPLATE_ID, 0);
		var heartbeat = new DirectBuffer(MessageHeader.Size + Heartbeat.BLOCK_LENGTH);
		Header(heartbeat, Heartbeat.BLOCK_LENGTH, Heartbeat.TEMPLATE_ID, Heartbeat.BLOCK_LENGTH);
		// Both messages go out in one send. The session must split them by their headers,
		// including the first one, which has no body at all.
		client.Send(empty.Buffer.Concat(heartbeat.Buffer).ToArray());

		Assert.True(two.Wait(TimeSpan.FromSeconds(10)));
		session.Stop();
		// The messages are handed on in the order they were sent, each with its own body length, 0
		// and then the heartbeat's block length.
		Assert.Equal(new[] { (Heartbeat.TEMPLATE_ID, (ushort)0), (Heartbeat.TEMPLATE_ID, Heartbeat.BLOCK_LENGTH) }, received);
	}

	/// <summary>
	/// The value is the mantissa divided by 10 to the power of the exponent, with no trailing
	/// zeros. For example, 123.45 becomes 12345 with exponent 2, and -0.5 becomes -5 with exponent
	/// 1.
	/// </summary>
	[Theory]
	[InlineData("123.45", 12345L, 2)]
	[InlineData("-0.5", -5L, 1)]
	[InlineData("7", 7L, 0)]
	public void Decimals_go_to_mantissa_and_exponent_and_back(string text, long mantissa, sbyte exponent)
	{
		var value = decimal.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
		var item = new Decimal64();

		item.SetValue(value);

		Assert.Equal((mantissa, exponent), (item.Mantissa, item.Exponent));
		Assert.Equal(value, item.GetValue());
	}

	[Fact]
	public void A_decimal_of_more_than_eleven_places_is_refused()
	{
		// Exponent 12 is past the eleven places that GetValue accepts, so reading the value
		// throws.
		Assert.Throws<ArgumentOutOfRangeException>(() => new Decimal64 { Mantissa = 1, Exponent = 12 }.GetValue());
	}

	[Fact]
	public void The_header_decoder_reads_the_fields_where_the_tokens_place_them()
	{
		var buffer = new DirectBuffer(MessageHeader.Size);
		Header(buffer, 361, 1, 361);
		// Each field is a little-endian uint16 at the given offset. The first token only gives the
		// whole header's size, which the decoder reports as its Size.
		static Token Field(string name, int offset) => new Token { Name = name, Offset = offset, Size = 2, Encoding = new Encoding { PrimitiveType = PrimitiveType.Uint16, ByteOrder = ByteOrder.LittleEndian } };
		var decoder = new OtfHeaderDecoder(new HeaderStructure(new[]
		{
			new Token { Name = "messageHeader", Size = MessageHeader.Size },
			Field("blockLength", 0), Field("templateId", 2), Field("schemaId", 4), Field("version", 6),
		}));

		// The block length and template id read back as 361 and 1, which Header wrote, so the
		// decoder found each field at the offset its token gave.
		Assert.Equal((10, 361, 1, 1, 6), (decoder.Size, decoder.GetBlockLength(buffer, 0), decoder.GetTemplateId(buffer, 0), decoder.GetSchemaId(buffer, 0), decoder.GetSchemaVersion(buffer, 0)));
	}

	[Fact]
	public void An_order_is_sent_with_the_time_in_force_its_expiry_tells()
	{
		// The order only needs its expiry for this mapping.
		TimeInForce Of(DateTime? expiry) => new Order { ExpiryDate = expiry }.GetTimeInForce();

		// No expiry means good till cancel, today means day, DateTime.MinValue means fill or kill,
		// and a later date means good till date.
		Assert.Equal(
			new[] { TimeInForce.GOOD_TILL_CANCEL, TimeInForce.DAY, TimeInForce.FILL_OR_KILL, TimeInForce.GOOD_TILL_DATE },
			new[] { Of(null), Of(DateTime.Today), Of(DateTime.MinValue), Of(DateTime.Today.AddDays(3)) });
	}
}
