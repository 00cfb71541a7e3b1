/*
 * Encodes outbound SBE messages for a session and converts values between the feed core's types
 * and the generated message types. The Send methods share one pattern. They size a DirectBuffer
 * and wrap the message body at MessageHeader.Size, then fill its fields and repeating groups. Next
 * they wrap a MessageHeader at offset 0 and set the block length, the template id, the session's
 * schema id and version, and the body's encoded size. Finally they pass the buffer to
 * session.Send. The header is filled after the body because TotalLength comes from the body's
 * Size, known only once every field is encoded. Smaller helpers map security types, Decimal64
 * values and time-in-force to and from the feed's own representations.
 */
namespace BRARIVIA.Sbe;

using System;
using System.Collections.Generic;
using System.Linq;
using OBVENO.DataFeedsCore;
using BRARIVIA.Sbe.Base;
using BRARIVIA.Sbe.Messages;
using TimeInForce = BRARIVIA.Sbe.Messages.TimeInForce;
using Utils.Common;
using Utils.Common.Collections;

public static partial class SbeHelper
{
    /// <summary>
    /// Powers of ten by index: Multiplayers[i] is 10^i for i from 0 to 24. The static constructor
    /// fills it once and it is only read afterwards; GetValue divides by it to place the decimal
    /// point.
    /// </summary>
    private static readonly decimal[] Multiplayers = new decimal[25];

    /// <summary>
    /// Builds the table by repeated multiplication, so each entry is an exact decimal; 10^24 is
    /// well inside decimal's range.
    /// </summary>
    static SbeHelper()
    {
        Multiplayers[0] = decimal.One;
        for (var i = 1; i < 25; i++)
            Multiplayers[i] = Multiplayers[i - 1] * 10;
    }

    /// <summary>
    /// Maps the message enum to the feed core enum. NULL_VALUE is read as Futures, so a message
    /// that leaves the type unset decodes as a futures contract; any value outside the listed cases
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    public static OBVENO.DataFeedsCore.SecType ToSecType(this Messages.SecType type)
    {
        return type switch
        {
            Messages.SecType.NULL_VALUE => OBVENO.DataFeedsCore.SecType.Futures,
            Messages.SecType.Forex => OBVENO.DataFeedsCore.SecType.Forex,
            Messages.SecType.Future => OBVENO.DataFeedsCore.SecType.Futures,
            Messages.SecType.Stock => OBVENO.DataFeedsCore.SecType.Stock,
            Messages.SecType.Crypto => OBVENO.DataFeedsCore.SecType.Crypto,
            Messages.SecType.CryptoFutures => OBVENO.DataFeedsCore.SecType.CryptoFutures,
            _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
        };
    }

    /// <summary>
    /// Reverse mapping for outgoing messages. Futures becomes Future, and any feed type without a
    /// case here is sent as NULL_VALUE instead of throwing.
    /// </summary>
    public static Messages.SecType ToSecType(this OBVENO.DataFeedsCore.SecType type)
    {
        return type switch
        {
            OBVENO.DataFeedsCore.SecType.Forex => Messages.SecType.Forex,
            OBVENO.DataFeedsCore.SecType.Futures => Messages.SecType.Future,
            OBVENO.DataFeedsCore.SecType.Stock => Messages.SecType.Stock,
            OBVENO.DataFeedsCore.SecType.Crypto => Messages.SecType.Crypto,
            OBVENO.DataFeedsCore.SecType.CryptoFutures => Messages.SecType.CryptoFutures,
            _ => Messages.SecType.NULL_VALUE
        };
    }

    /// <summary>
    /// Reads the exponent as a count of decimal places, so the value is Mantissa / 10^Exponent. For
    /// example, mantissa 12345 with exponent 2 gives 123.45. Exponents outside 0..11 throw, which
    /// is the same limit SetValue produces by rounding to 11 places.
    /// </summary>
    public static decimal GetValue(this Decimal64 value)
    {
        if (value.Exponent < 0 || value.Exponent > 11)
            throw new ArgumentOutOfRangeException(nameof(value), $"Invalid Decimal64 value {value.Exponent}");

        // The exponent indexes the power table directly; the check above keeps it within the
        // filled entries.
        return value.Mantissa / Multiplayers[value.Exponent];
    }

    /// <summary>
    /// Writes a decimal as a mantissa and exponent, read from the decimal's own integer and scale
    /// through decimal.GetBits. For example, 1.5m has integer 15 and scale 1, giving mantissa 15
    /// and exponent 1; GetValue turns that back into 15 / 10 = 1.5.
    /// </summary>
    public static void SetValue(this Decimal64 item, decimal value)
    {
        // Rounding comes before GetBits, so a value with more than 11 fractional digits loses the
        // extra digits instead of producing an exponent GetValue would reject.
        var bits = decimal.GetBits(decimal.Round(value, 11));

        var mantissa = (uint)bits[0] + ((ulong)(uint)bits[1] << 32) + (uint)bits[2];
        // After the shift, the low byte of raw is the decimal scale (0..11 after rounding), and
        // that becomes the exponent.
        var raw = bits[3] >> 16;
        var exponent = (sbyte)raw;
        var isNegative = (raw & 0x00010000) != 0;

        // The sign goes on the mantissa, since the exponent only carries the scale.
        item.Mantissa = isNegative ? -(long)mantissa : (long)mantissa;
        item.Exponent = exponent;
    }

    /// <summary>
    /// Sends a Logon in which only the header is set; no body fields are written here. The 371-byte
    /// buffer is 10 bytes more than the 361-byte block length written to the header.
    /// </summary>
    public static void SendLogon(this SbeSession session)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));

        var buffer = new DirectBuffer(371);

        // Wraps the body after the header region, leaving offset 0 for the header that FillHeader
        // writes later.
        Logon Fill()
        {
            var logon = new Logon();
            logon.WrapForEncode(buffer, MessageHeader.Size);
            return logon;
        }

        void FillHeader(int size)
        {
            var header = new MessageHeader();
            header.Wrap(buffer, 0, 0);
            header.BlockLength = 361;
            header.TemplateId = 1;
            header.SchemaId = session.SchemaId;
            header.Version = session.SchemaVersion;
            header.TotalLength = (ushort)size;
        }

        // The body is created first because the header's TotalLength needs its Size.
        var logon = Fill();

        FillHeader(logon.Size);

        session.Send(buffer);
    }

    /// <summary>
    /// Sends a Logout that carries the error text; a null error throws before any buffer is
    /// allocated. The 190-byte buffer is the 180-byte block plus 10, and the text is converted with
    /// ToBytes(180), the block's width.
    /// </summary>
    public static void SendLogout(this SbeSession session, string error)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));

        if (error == null)
            throw new ArgumentNullException(nameof(error));

        var buffer = new DirectBuffer(190);

        Logout Fill()
        {
            var logout = new Logout();
            logout.WrapForEncode(buffer, MessageHeader.Size);
            logout.SetText(error.ToBytes(180), 0);

            return logout;
        }

        void FillHeader(int size)
        {
            var header = new MessageHeader();
            header.Wrap(buffer, 0, 0);
            header.BlockLength = 180;
            header.TemplateId = 2;
            header.SchemaId = session.SchemaId;
            header.Version = session.SchemaVersion;
            header.TotalLength = (ushort)size;
        }

        var created = Fill();
        FillHeader(created.Size);

        session.Send(buffer);
    }

    /// <summary>
    /// Rejects the market data request identified by requestId. The reason is always
    /// INSUFFICIENT_PERMISSIONS whatever the error says, and the text carries the detail. Block
    /// length 189 and buffer size 199 follow the same block-plus-10 sizing as Logon and Logout.
    /// </summary>
    public static void SendMarketDataRequestReject(this SbeSession session, ulong requestId, string error)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));

        if (error == null)
            throw new ArgumentNullException(nameof(error));

        var buffer = new DirectBuffer(199);

        MarketDataRequestReject Fill()
        {
            var request = new MarketDataRequestReject();
            request.WrapForEncode(buffer, MessageHeader.Size);
            request.RequestId = requestId;
            request.Reason = MDReqRejReason.INSUFFICIENT_PERMISSIONS;
            request.SetText(error.ToBytes(180), 0);

            return request;
        }

        void FillHeader(int size)
        {
            var header = new MessageHeader();
            header.Wrap(buffer, 0, 0);
            header.BlockLength = 189;
            header.TemplateId = 24;
            header.SchemaId = session.SchemaId;
            header.Version = session.SchemaVersion;
            header.TotalLength = (ushort)size;
        }

        var request = Fill();
        FillHeader(request.Size);

        session.Send(buffer);
    }

    /// <summary>
    /// Sends the security list as one message with a repeating group. Each entry is estimated at
    /// 129 bytes, with terms in the order of the fields written below. With two securities the body
    /// estimate is 8 + 2 * 129 = 266, and the buffer adds MessageHeader.Size and 3 more bytes.
    /// </summary>
    public static void SendSecurities(this SbeSession session,
        ulong requestId, ICollection<Security> securities)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));

        if (securities == null)
            throw new ArgumentNullException(nameof(securities));

        const int dataSize = 8 + 16 + 16 + 64 + 1 + 8 + 8 + 8;
        var size = 8 + (securities.Count * dataSize);

        var buffer = new DirectBuffer(MessageHeader.Size + size + 3);

        // Declared outside Fill so that FillHeader can read its Size afterwards; FillHeader must
        // run second.
        SecurityList securityList = null;

        void Fill()
        {
            securityList = new SecurityList();
            securityList.WrapForEncode(buffer, MessageHeader.Size);
            securityList.RequestId = requestId;
            // The group count comes from securities.Count before the loop. The collection must not
            // change between this call and the loop, or the declared count and the written entries
            // disagree.
            var count = securityList.NoRelatedSymCount(securities.Count);
            foreach (var security in securities)
            {
                var item = count.Next();
                item.SecurityId = security.Id;
                item.SetCode(security.Code.ToBytes(16), 0);
                item.SetExchange(security.Exchange.ToBytes(16), 0);
                item.SetName(security.Instrument.ToBytes(64), 0);
                // Uses the reverse enum mapping, so feed types without a case go out as
                // NULL_VALUE.
                item.Type = security.Type.ToSecType();
                // Decimal tick values are narrowed to double for the wire.
                item.TickCost = (double)security.TickCost;
                item.TickSize = (double)security.TickSize;
                // Expiration is sent as raw DateTime ticks.
                item.Expiration = (ulong)security.Expiration.Ticks;
            }
        }

        void FillHeader()
        {
            var header = new MessageHeader();
            header.Wrap(buffer, 0, 0);
            header.BlockLength = 8;
            header.TemplateId = 22;
            header.SchemaId = session.SchemaId;
            header.Version = session.SchemaVersion;
            header.TotalLength = (ushort)securityList.Size;
        }

        Fill();
        FillHeader();

        session.Send(buffer);
    }

    /// <summary>
    /// Works like SendSecurities but encodes SecurityList2 with template 21. Each entry has 8 more
    /// bytes for lot size, 137 bytes in all; two securities give 8 + 274 = 282 bytes before the
    /// header and the 3 extra bytes.
    /// </summary>
    public static void SendSecurities2(this SbeSession session,
        ulong requestId, ICollection<Security> securities)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));

        if (securities == null)
            throw new ArgumentNullException(nameof(securities));

        const int dataSize = 8 + 16 + 16 + 64 + 1 + 8 + 8 + 8 + 8;
        var size = 8 + (securities.Count * dataSize);

        var buffer = new DirectBuffer(MessageHeader.Size + size + 3);

        SecurityList2 securityList = null;

        void Fill()
        {
            securityList = new SecurityList2();
            securityList.WrapForEncode(buffer, MessageHeader.Size);
            securityList.RequestId = requestId;
            var count = securityList.NoRelatedSymCount(securities.Count);
            foreach (var security in securities)
            {
                var item = count.Next();
                item.SecurityId = security.Id;
                item.SetCode(security.Code.ToBytes(16), 0);
                item.SetExchange(security.Exchange.ToBytes(16), 0);
                item.SetName(security.Instrument.ToBytes(64), 0);
                item.Type = security.Type.ToSecType();
                item.TickCost = (double)security.TickCost;
                item.TickSize = (double)security.TickSize;
                // LotSize is the field that sets this list apart from the one SendSecurities
                // sends.
                item.LotSize = (double)security.LotSize;
                item.Expiration = (ulong)security.Expiration.Ticks;
            }
        }

        void FillHeader()
        {
            var header = new MessageHeader();
            header.Wrap(buffer, 0, 0);
            header.BlockLength = 8;
            header.TemplateId = 21;
            header.SchemaId = session.SchemaId;
            header.Version = session.SchemaVersion;
            header.TotalLength = (ushort)securityList.Size;
        }

        Fill();
        FillHeader();

        session.Send(buffer);
    }

    /// <summary>
    /// Rejects a security list request with text. The 198-byte buffer is the 188-byte block plus
    /// 10, and the text goes through ToBytes(180).
    /// </summary>
    public static void SendSecuritiesReject(this SbeSession session, ulong requestId, string error)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));

        if (error == null)
            throw new ArgumentNullException(nameof(error));

        var buffer = new DirectBuffer(198);

        SecurityListReject Fill()
        {
            var reject = new SecurityListReject();
            reject.WrapForEncode(buffer, MessageHeader.Size);
            reject.RequestId = requestId;
            reject.SetText(error.ToBytes(180), 0);

            return reject;
        }

        void FillHeader(int size)
        {
            var header = new MessageHeader();
            header.Wrap(buffer, 0, 0);
            header.BlockLength = 188;
            header.TemplateId = 25;
            header.SchemaId = session.SchemaId;
            header.Version = session.SchemaVersion;
            header.TotalLength = (ushort)size;
        }

        var reject = Fill();
        FillHeader(reject.Size);

        session.Send(buffer);
    }

    /// <summary>
    /// Sends a news item. The three strings are converted to bytes once, up front, so their lengths
    /// can size the buffer: header, the 17-byte block, 3 bytes for the variable-length fields, then
    /// the byte lengths of source, title and text. For example, 10, 20 and 100 bytes give
    /// MessageHeader.Size + 150.
    /// </summary>
    public static void SendMessage(this SbeSession session, News news)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));

        if (news == null)
            throw new ArgumentNullException(nameof(news));

        // Assigned inside Fill and read by FillHeader, which therefore runs second.
        Message message;

        const int textHeaderSize = 3;

        var source = news.Source?.ToBytes();
        var title = news.Title?.ToBytes();
        var text = news.Text?.ToBytes();

        var buffer = new DirectBuffer(MessageHeader.Size + 17 + textHeaderSize +
                                      source!.Length + title!.Length + text!.Length);

        void Fill()
        {
            message = new Message();

            message.WrapForEncode(buffer, MessageHeader.Size);
            // Id, Type and Time are written into the fixed block before the variable-length
            // fields.
            message.Id = (ulong)news.Id;
            message.Type = (byte)news.Type;
            message.Time = (ulong)news.Time.Ticks;

            // The variable-length fields are written in the order source, title, text, and each
            // Set call takes the whole array.
            message.SetSource(source, 0, source.Length);
            message.SetTitle(title, 0, title.Length);
            message.SetText(text, 0, text.Length);
        }

        void FillHeader()
        {
            var header = new MessageHeader();
            header.Wrap(buffer, 0, 0);
            header.BlockLength = 17;
            header.TemplateId = 11;
            header.SchemaId = session.SchemaId;
            header.Version = session.SchemaVersion;
            header.TotalLength = (ushort)message.Size;
        }

        Fill();
        FillHeader();

        session.Send(buffer);
    }

    /// <summary>
    /// Sends the account list. Each entry is 55 bytes: 4 id + 50 account name + 1 currency. Every
    /// portfolio must already have a nonzero ObvenoId.
    /// </summary>
    public static void SendPortfolios(this SbeSession session, ulong requestId,
        ICollection<Portfolio> portfolios)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));

        if (portfolios == null)
            throw new ArgumentNullException(nameof(portfolios));

        const int accountSize = 4 + 50 + 1;
        // The count is read once and used both for sizing and for the group count. Three
        // portfolios give 8 + 3 * 55 = 173 bytes, plus MessageHeader.Size and 3.
        var portfoliosSize = portfolios.Count;
        var size = 8 + (portfoliosSize * accountSize);
        var buffer = new DirectBuffer(MessageHeader.Size + size + 3);

        AccountsReport accounts;

        void Fill()
        {
            accounts = new AccountsReport();
            accounts.WrapForEncode(buffer, MessageHeader.Size);
            accounts.RequestId = requestId;

            var typeCount = portfoliosSize;
            var count = accounts.EntriesCount(typeCount);

            foreach (var portfolio in portfolios)
            {
                // A portfolio with ObvenoId 0 throws partway through encoding, and nothing is sent
                // for the whole list.
                if (portfolio.ObvenoId == 0)
                    throw new InvalidOperationException($"ObvenoId {portfolio.AccountID} not filled!");

                var item = count.Next();
                // ObvenoId is narrowed to int for the account id field.
                item.Id = (int)portfolio.ObvenoId;
                item.SetAccount(portfolio.AccountID.ToBytes(50), 0);
                // Currency.Value is cast straight to CurrencyType, so the numeric values of the
                // two enums must agree.
                item.Currency = (CurrencyType)portfolio.Currency.Value;
            }
        }

        void FillHeader()
        {
            var header = new MessageHeader();
            header.Wrap(buffer, 0, 0);
            header.BlockLength = 8;
            header.TemplateId = 27;
            header.SchemaId = session.SchemaId;
            header.Version = session.SchemaVersion;
            header.TotalLength = (ushort)accounts.Size;
        }

        Fill();
        FillHeader();

        session.Send(buffer);
    }

    /// <summary>
    /// Sends six account values as type/value pairs in a fixed order: balance, balance power,
    /// blocked margin, leverage, opened PnL and closed PnL. The body is 4 + 3 + 6 * 9 = 61 bytes
    /// after the header.
    /// </summary>
    public static void SendPortfolioValue(this SbeSession session, Portfolio portfolio)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));

        if (portfolio == null)
            throw new ArgumentNullException(nameof(portfolio));

        // The ObvenoId check runs before any buffer is built, so an account without an id sends
        // nothing.
        if (portfolio.ObvenoId == 0)
            throw new InvalidOperationException($"ObvenoId {portfolio.AccountID} not filled!");

        const int accountValueTypeSize = 1 + 8;
        var size = 4 + 3 + (6 * accountValueTypeSize);
        var buffer = new DirectBuffer(MessageHeader.Size + size);

        AccountReport account;

        void Fill()
        {
            account = new AccountReport();
            account.WrapForEncode(buffer, MessageHeader.Size);
            account.AccountId = (int)portfolio.ObvenoId;

            // The group is declared with exactly six entries, so exactly six Next calls must
            // follow. Adding a value type means changing this count and the size calculation
            // above.
            var count = account.EntriesCount(6);
            var item1 = count.Next();

            item1.Type = AccountValueType.Balance;
            item1.Value = (double)portfolio.Balance;
            var item2 = count.Next();

            item2.Type = AccountValueType.BalancePower;
            item2.Value = (double)portfolio.BalancePower;
            var item3 = count.Next();

            item3.Type = AccountValueType.BlockedMargin;
            item3.Value = (double)portfolio.BlockedMargin;
            var item4 = count.Next();

            item4.Type = AccountValueType.Leverage;
            item4.Value = (double)portfolio.Leverage;
            var item5 = count.Next();

            item5.Type = AccountValueType.OpenedPnl;
            item5.Value = (double)portfolio.OpenPnL;
            var item6 = count.Next();

            item6.Type = AccountValueType.ClosedPnl;
            item6.Value = (double)portfolio.ClosedPnL;
        }

        void FillHeader()
        {
            var header = new MessageHeader();
            header.Wrap(buffer, 0, 0);
            header.BlockLength = 4;
            header.TemplateId = 28;
            header.SchemaId = session.SchemaId;
            header.Version = session.SchemaVersion;
            header.TotalLength = (ushort)account.Size;
        }

        Fill();
        FillHeader();

        session.Send(buffer);
    }

    /// <summary>
    /// Sends one position in the same shape as SendPortfolioValue. The block is 12 bytes and holds
    /// the account id and security id. Four entries follow, for volume, average price, unrealized
    /// PnL and realized PnL, giving 12 + 3 + 36 = 51 bytes after the header. The owning portfolio
    /// must have a nonzero ObvenoId.
    /// </summary>
    public static void SendPositionValue(this SbeSession session, Position position)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));

        if (position == null)
            throw new ArgumentNullException(nameof(position));

        if (position.Portfolio.ObvenoId == 0)
            throw new InvalidOperationException($"ObvenoId {position.Portfolio.AccountID} not filled!");

        const int positionValueTypeSize = 1 + 8;
        var size = 12 + 3 + (4 * positionValueTypeSize);
        var buffer = new DirectBuffer(MessageHeader.Size + size);

        PositionReport positionReport;

        void Fill()
        {
            positionReport = new PositionReport();
            positionReport.WrapForEncode(buffer, MessageHeader.Size);
            positionReport.AccountId = (int)position.Portfolio.ObvenoId;
            positionReport.SecurityId = position.Security.Id;

            // Four entries are declared here, and the number of Next calls below must match.
            var count = positionReport.EntriesCount(4);
            var item1 = count.Next();

            item1.Type = PositionValueType.Volume;
            item1.Value = (double)position.Volume;
            var item2 = count.Next();

            item2.Type = PositionValueType.AvgPrice;
            item2.Value = (double)position.AveragePrice;
            var item3 = count.Next();

            item3.Type = PositionValueType.OpenedPnl;
            item3.Value = (double)position.UnrealizedPnL;
            var item4 = count.Next();

            item4.Type = PositionValueType.ClosedPnl;
            item4.Value = (double)position.RealizedPnL;
        }

        void FillHeader()
        {
            var header = new MessageHeader();
            header.Wrap(buffer, 0, 0);
            header.BlockLength = 12;
            header.TemplateId = 29;
            header.SchemaId = session.SchemaId;
            header.Version = session.SchemaVersion;
            header.TotalLength = (ushort)positionReport.Size;
        }

        Fill();
        FillHeader();

        session.Send(buffer);
    }

    /// <summary>
    /// Sends a full order report. The buffer is 87 bytes plus the byte lengths of the OCO group and
    /// the comment, so a null group or comment adds nothing and is written as a zero-length field.
    /// The report's ExtId is the order's UserExtId.
    /// </summary>
    public static void SendOrder(this SbeSession session, Order order)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));

        if (order == null)
            throw new ArgumentNullException(nameof(order));

        // The order's portfolio must carry a nonzero ObvenoId, or the report is not sent.
        if (order.Portfolio.ObvenoId == 0)
            throw new InvalidOperationException($"ObvenoId {order.Portfolio.AccountID} not filled!");

        var bracketGroup = order.OCOGroup?.ToBytes();
        var comment = order.Comment?.ToBytes();

        var buffer = new DirectBuffer(87
            + (bracketGroup?.Length ?? 0) + (comment?.Length ?? 0));

        OrderReport orderReport;

        void Fill()
        {
            orderReport = new OrderReport();
            orderReport.WrapForEncode(buffer, MessageHeader.Size);
            orderReport.AccountId = (int)order.Portfolio.ObvenoId;
            orderReport.SecurityId = order.Security.Id;
            orderReport.Time = (ulong)order.Time.Ticks;
            orderReport.ExtId = order.UserExtId;
            // Order ids that are null, empty or whitespace become 0, as does an id for which
            // ToInt64Invariant returns null.
            orderReport.OrderId = string.IsNullOrWhiteSpace(order.Id)
                ? 0L
                : order.Id.ToInt64Invariant() ?? 0L;
            // Side, OrdType and State are plain enum casts, so the numeric values of each pair
            // must line up.
            orderReport.Side = (Messages.Side)order.Direction;
            orderReport.OrdType = (Messages.OrdType)order.Type;
            orderReport.Price = (double)order.Price;
            orderReport.StopPx = (double)order.TriggerPrice;
            orderReport.OrderQty = (double)order.QuantityToFill;
            orderReport.LeavesQty = (double)order.Unfilled;
            // Derived from ExpiryDate by GetTimeInForce below.
            orderReport.TimeInForce = order.GetTimeInForce();
            orderReport.State = (OrdState)order.State;
            // Route is mapped with ToEcn and narrowed to a byte.
            orderReport.Ecn = (byte)order.Route.ToEcn();
            orderReport.SetOCOGroup(bracketGroup ?? Array.Empty<byte>(), 0, bracketGroup?.Length ?? 0);
            orderReport.SetComment(comment ?? Array.Empty<byte>(), 0, comment?.Length ?? 0);
        }

        void FillHeader()
        {
            var header = new MessageHeader();
            header.Wrap(buffer, 0, 0);
            header.BlockLength = 75;
            header.TemplateId = 41;
            header.SchemaId = session.SchemaId;
            header.Version = session.SchemaVersion;
            header.TotalLength = (ushort)orderReport.Size;
        }

        Fill();
        FillHeader();

        session.Send(buffer);
    }

    /// <summary>
    /// Sends the short refresh form of an order, holding only ExtId, order id, type, leaves
    /// quantity and state. The 36-byte buffer is the 26-byte block plus 10. Unlike SendOrder, it
    /// takes order.ExtId rather than UserExtId and does not check the portfolio's ObvenoId.
    /// </summary>
    public static void SendOrderRefresh(this SbeSession session, Order order)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));

        if (order == null)
            throw new ArgumentNullException(nameof(order));

        var buffer = new DirectBuffer(36);

        OrderRefresh orderReport;

        void Fill()
        {
            orderReport = new OrderRefresh();
            orderReport.WrapForEncode(buffer, MessageHeader.Size);
            orderReport.ExtId = order.ExtId;
            // Parses the order id the same way as SendOrder, so blank or unparsed ids become 0.
            orderReport.OrderId = string.IsNullOrWhiteSpace(order.Id) ? 0L : order.Id.ToInt64Invariant() ?? 0L;
            orderReport.OrdType = (Messages.OrdType)order.Type;
            orderReport.LeavesQty = (double)order.Unfilled;
            orderReport.State = (OrdState)order.State;
        }

        void FillHeader()
        {
            var header = new MessageHeader();
            header.Wrap(buffer, 0, 0);
            header.BlockLength = 26;
            header.TemplateId = 42;
            header.SchemaId = session.SchemaId;
            header.Version = session.SchemaVersion;
            header.TotalLength = (ushort)orderReport.Size;
        }

        Fill();
        FillHeader();

        session.Send(buffer);
    }

    /// <summary>
    /// Rejects an order by extId with free-form text. The buffer is 18 + text length + 1 bytes, and
    /// the full converted string is written, with no fixed width.
    /// </summary>
    public static void SendOrderError(this SbeSession session, long extId, string error)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));

        if (error == null)
            throw new ArgumentNullException(nameof(error));

        var errord = error.ToBytes();
        // A 20-byte text gives 18 + 20 + 1 = 39 bytes.
        var buffer = new DirectBuffer(18 + errord.Length + 1);

        OrderReject orderReport;

        void Fill()
        {
            orderReport = new OrderReject();
            orderReport.WrapForEncode(buffer, MessageHeader.Size);
            orderReport.ExtId = extId;
            orderReport.SetText(errord, 0, errord.Length);
        }

        void FillHeader()
        {
            var header = new MessageHeader();
            header.Wrap(buffer, 0, 0);
            header.BlockLength = 8;
            header.TemplateId = 43;
            header.SchemaId = session.SchemaId;
            header.Version = session.SchemaVersion;
            header.TotalLength = (ushort)orderReport.Size;
        }

        Fill();
        FillHeader();

        session.Send(buffer);
    }

    /// <summary>
    /// Sends an own-trade report in a 60-byte buffer, the 50-byte block plus 10. ExtId comes from
    /// the order's UserExtId, the same field SendOrder uses.
    /// </summary>
    public static void SendMyTrade(this SbeSession session, MyTrade trade)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));

        if (trade == null)
            throw new ArgumentNullException(nameof(trade));

        var buffer = new DirectBuffer(60);

        TradeReport tradeInfo;

        void Fill()
        {
            tradeInfo = new TradeReport();
            tradeInfo.WrapForEncode(buffer, MessageHeader.Size);
            tradeInfo.Time = (ulong)trade.Time.Ticks;
            tradeInfo.ExtId = trade.Order.UserExtId;
            // A null result from ToInt64Invariant becomes trade id 0.
            tradeInfo.TradeId = trade.Id.ToInt64Invariant() ?? 0L;
            tradeInfo.Side = (Messages.Side)trade.OrderDirection;
            tradeInfo.Price = (double)trade.Price;
            tradeInfo.Volume = (double)trade.Volume;
            // A null commission is sent as NaN, so a missing commission differs from a zero one.
            tradeInfo.Commission = (double?)trade.Commission ?? double.NaN;
            tradeInfo.Ecn = (byte)trade.Route.ToEcn();
        }

        void FillHeader()
        {
            var header = new MessageHeader();
            header.Wrap(buffer, 0, 0);
            header.BlockLength = 50;
            header.TemplateId = 44;
            header.SchemaId = session.SchemaId;
            header.Version = session.SchemaVersion;
            header.TotalLength = (ushort)tradeInfo.Size;
        }

        Fill();
        FillHeader();

        session.Send(buffer);
    }

    /// <summary>
    /// Sends a single public trade as an incremental refresh with EntryType TRADE. Template 32 is
    /// shared with SendMarketDepth, which writes BID or OFFER, so EntryType is what tells the two
    /// apart.
    /// </summary>
    public static void SendTrade(this SbeSession session, Trade trade)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));

        if (trade == null)
            throw new ArgumentNullException(nameof(trade));

        var buffer = new DirectBuffer(53);

        MarketDataIncrementalRefreshSingle tradeInfo;

        void Fill()
        {
            tradeInfo = new MarketDataIncrementalRefreshSingle();
            tradeInfo.WrapForEncode(buffer, MessageHeader.Size);
            tradeInfo.TransactTime = (ulong)trade.Time.Ticks;
            tradeInfo.EntryType = MDEntryType.TRADE;
            tradeInfo.SecurityId = trade.Security.Id;
            // OrderDirection is cast straight to AggressorSide.
            tradeInfo.Side = (AggressorSide)trade.OrderDirection;
            tradeInfo.Price = (double)trade.Price;
            tradeInfo.Volume = (double)trade.Volume;
            tradeInfo.Ecn = (byte)trade.ECN.ToEcn();
        }

        void FillHeader()
        {
            var header = new MessageHeader();
            header.Wrap(buffer, 0, 0);
            header.BlockLength = 43;
            header.TemplateId = 32;
            header.SchemaId = session.SchemaId;
            header.Version = session.SchemaVersion;
            header.TotalLength = (ushort)tradeInfo.Size;
        }

        Fill();
        FillHeader();

        session.Send(buffer);
    }

    /// <summary>
    /// Works like SendTrade but uses template 33 and adds open interest, in a 59-byte buffer for a
    /// 49-byte block. It sets neither EntryType nor Ecn.
    /// </summary>
    public static void SendTradeWithOpenInterest(this SbeSession session, Trade trade)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));

        if (trade == null)
            throw new ArgumentNullException(nameof(trade));

        var buffer = new DirectBuffer(59);

        MarketDataOIIncrementalRefreshSingle tradeInfo;

        void Fill()
        {
            tradeInfo = new MarketDataOIIncrementalRefreshSingle();
            tradeInfo.WrapForEncode(buffer, MessageHeader.Size);
            tradeInfo.TransactTime = (ulong)trade.Time.Ticks;
            tradeInfo.SecurityId = trade.Security.Id;
            tradeInfo.Side = (AggressorSide)trade.OrderDirection;
            tradeInfo.Price = (double)trade.Price;
            tradeInfo.Volume = (double)trade.Volume;
            tradeInfo.OpenInterest = (double)trade.OpenInterest;
        }

        void FillHeader()
        {
            var header = new MessageHeader();
            header.Wrap(buffer, 0, 0);
            header.BlockLength = 49;
            header.TemplateId = 33;
            header.SchemaId = session.SchemaId;
            header.Version = session.SchemaVersion;
            header.TotalLength = (ushort)tradeInfo.Size;
        }

        Fill();
        FillHeader();

        session.Send(buffer);
    }

    /// <summary>
    /// Sends one depth level as a single incremental refresh. Any type other than Offer is sent as
    /// BID, and no Side is written.
    /// </summary>
    public static void SendMarketDepth(this SbeSession session, MarketDepth depth)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));

        if (depth == null)
            throw new ArgumentNullException(nameof(depth));

        var buffer = new DirectBuffer(53);

        MarketDataIncrementalRefreshSingle tradeInfo;

        void Fill()
        {
            tradeInfo = new MarketDataIncrementalRefreshSingle();
            tradeInfo.WrapForEncode(buffer, MessageHeader.Size);
            tradeInfo.TransactTime = (ulong)depth.Time.Ticks;
            tradeInfo.EntryType = depth.Type == MarketDataType.Offer ? MDEntryType.OFFER : MDEntryType.BID;
            tradeInfo.SecurityId = depth.Security.Id;
            tradeInfo.Price = (double)depth.Price;
            tradeInfo.Volume = (double)depth.Volume;
            tradeInfo.Ecn = (byte)depth.ECN.ToEcn();
        }

        void FillHeader()
        {
            var header = new MessageHeader();
            header.Wrap(buffer, 0, 0);
            header.BlockLength = 43;
            header.TemplateId = 32;
            header.SchemaId = session.SchemaId;
            header.Version = session.SchemaVersion;
            header.TotalLength = (ushort)tradeInfo.Size;
        }

        Fill();
        FillHeader();

        session.Send(buffer);
    }

    /// <summary>
    /// Splits large books. Up to 250 levels go in one message; larger collections are cut with
    /// Batch(250), and each part becomes its own message with its own entry count.
    /// </summary>
    public static void SendMarketDepths(this SbeSession session, Security security,
        ICollection<MarketDepth> depths)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));

        if (security == null)
            throw new ArgumentNullException(nameof(security));

        if (depths == null)
            throw new ArgumentNullException(nameof(depths));

        var count = depths.Count;
        const int maxSize = 250;
        if (count > maxSize)
        {
            foreach (var part in depths.Batch(maxSize))
            {
                // Each part is materialized so its length can be passed as the group count.
                var arr = part.ToArray();
                SendMarketDepths(session, security, arr, arr.Length);
            }
        }
        else
        {
            SendMarketDepths(session, security, depths, count);
        }
    }

    /// <summary>
    /// Encodes one batch into a buffer of 29 + 19 * count bytes; 250 levels give 29 + 4750 = 4779
    /// bytes. The count must equal the number of items in depths, because the group is declared
    /// with count and one entry is written per item.
    /// </summary>
    private static void SendMarketDepths(this SbeSession session, Security security,
        ICollection<MarketDepth> depths, int count)
    {
        MarketDataIncrementalRefresh.EntriesGroup entite;
        MarketDataIncrementalRefresh marketData;
        var buffer = new DirectBuffer(29 + (19 * count));

        void Fill()
        {
            marketData = new MarketDataIncrementalRefresh();
            marketData.WrapForEncode(buffer, MessageHeader.Size);
            // All levels share one TransactTime, taken from the first depth. An empty collection
            // sends -1 cast to ulong, which is ulong.MaxValue.
            marketData.TransactTime = (ulong)(depths.Count > 0 ? depths.First().Time.Ticks : -1);
            marketData.SecurityId = security.Id;
            entite = marketData.EntriesCount(count);
            foreach (var depth in depths)
            {
                // Next advances the group cursor, so it must come before each entry's fields are
                // set.
                entite.Next();
                entite.Price = (double)depth.Price;
                entite.Volume = (double)depth.Volume;
                // Every level is sent with UpdateAction New.
                entite.UpdateAction = MDUpdateAction.New;
                entite.EntryType = depth.Type == MarketDataType.Offer ? MDEntryType.OFFER : MDEntryType.BID;
                entite.Ecn = (byte)depth.ECN.ToEcn();
            }
        }

        void FillHeader()
        {
            var header = new MessageHeader();
            header.Wrap(buffer, 0, 0);
            header.BlockLength = 16;
            header.TemplateId = 31;
            header.SchemaId = session.SchemaId;
            header.Version = session.SchemaVersion;
            header.TotalLength = (ushort)marketData.Size;
        }

        Fill();
        FillHeader();

        session.Send(buffer);
    }

    /// <summary>
    /// Replies to an account reset. A null or empty error means success and no text is written.
    /// Otherwise IsSuccess is FALSE and the text goes through ToBytes(180). The 203-byte buffer is
    /// the 193-byte block plus 10.
    /// </summary>
    public static void SendAccountReseted(this SbeSession session, ulong requestId,
        int accountId, string error = null)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));

        var buffer = new DirectBuffer(203);

        ResetAccountResponse Fill()
        {
            var request = new ResetAccountResponse();
            request.WrapForEncode(buffer, MessageHeader.Size);
            request.RequestId = requestId;
            request.AccountId = accountId;
            if (error.IsNullOrEmpty())
            {
                request.IsSuccess = BooleanType.TRUE;
            }
            else
            {
                request.IsSuccess = BooleanType.FALSE;
                request.SetText(error.ToBytes(180), 0);
            }

            return request;
        }

        void FillHeader(int size)
        {
            var header = new MessageHeader();
            header.Wrap(buffer, 0, 0);
            header.BlockLength = 193;
            header.TemplateId = 49;
            header.SchemaId = session.SchemaId;
            header.Version = session.SchemaVersion;
            header.TotalLength = (ushort)size;
        }

        var logon = Fill();

        FillHeader(logon.Size);

        session.Send(buffer);
    }

    /// <summary>
    /// Derives time in force from ExpiryDate. Null gives GOOD_TILL_CANCEL, exactly DateTime.Today
    /// gives DAY, DateTime.MinValue gives FILL_OR_KILL, and any other value gives GOOD_TILL_DATE.
    /// An expiry of today at 15:00 is not equal to Today, so it becomes GOOD_TILL_DATE.
    /// </summary>
    public static TimeInForce GetTimeInForce(this Order order)
    {
        if (order == null)
            throw new ArgumentNullException(nameof(order));

        return order.ExpiryDate == null
            ? TimeInForce.GOOD_TILL_CANCEL
            : order.ExpiryDate == DateTime.Today
                ? TimeInForce.DAY
                : order.ExpiryDate == DateTime.MinValue
                    ? TimeInForce.FILL_OR_KILL
                    : TimeInForce.GOOD_TILL_DATE;
    }

    /// <summary>
    /// Maps incoming new orders the other way. FILL_OR_KILL becomes DateTime.MinValue, and
    /// GOOD_TILL_CANCEL or any unlisted value becomes null. DAY and GOOD_TILL_DATE both become
    /// DateTime.Today, evaluated at the time of the call.
    /// </summary>
    public static DateTime? GetExpiryDate(this NewOrder message)
    {
        if (message == null)
            throw new ArgumentNullException(nameof(message));

        return message.TimeInForce switch
        {
            TimeInForce.FILL_OR_KILL => DateTime.MinValue,
            TimeInForce.DAY => DateTime.Today,
            TimeInForce.GOOD_TILL_DATE => DateTime.Today,
            TimeInForce.GOOD_TILL_CANCEL => null,
            _ => null
        };
    }

    /// <summary>
    /// Applies the same mapping as for NewOrder to cancel/replace requests.
    /// </summary>
    public static DateTime? GetExpiryDate(this OrderCancelReplaceRequest message)
    {
        if (message == null)
            throw new ArgumentNullException(nameof(message));

        return message.TimeInForce switch
        {
            TimeInForce.FILL_OR_KILL => DateTime.MinValue,
            TimeInForce.DAY => DateTime.Today,
            TimeInForce.GOOD_TILL_DATE => DateTime.Today,
            TimeInForce.GOOD_TILL_CANCEL => null,
            _ => null
        };
    }
}
