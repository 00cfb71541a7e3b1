// Stand-in: the broker's side of a FIX 4.4 session, on QuickFIXn's acceptor, answering the connector's requests from
// the run's input (Input.cs): the securities asked for with their book and trades, the orders it accepts and cancels,
// and the accounts with their money and positions, in QUIK's position reports and in Exante's portfolio rows.
using System.Collections.Concurrent;
using System.Globalization;
using System.Xml.Linq;
using QuickFix;
using QuickFix.Fields;
using QuickFix.FIX44;
using QuickFix.Logger;
using QuickFix.Store;
using Message = QuickFix.Message;

namespace FixCounterparty;

public sealed class Counterparty : MessageCracker, IApplication, IDisposable
{
    /// <summary>Exante's portfolio request id, sent in its position request (AN) and echoed in its portfolio rows.</summary>
    private const int PortfolioRequestId = 20020;

    private readonly TextWriter _log;
    private readonly Input _input;
    private readonly ConcurrentDictionary<string, HeldOrder> _orders = new();
    private ThreadedSocketAcceptor _acceptor;
    private string _dictionary;
    private int _ids;

    private Counterparty(TextWriter log, Input input)
    {
        _log = log;
        _input = input;
    }

    /// <summary>Every message received, in order.</summary>
    public List<Message> Received { get; } = new();

    /// <summary>
    /// Listens on 127.0.0.1:port for the sessions given as (our CompID, the connector's CompID), answering from the
    /// input file at the path (none given: the one FIX_INPUT names).
    /// </summary>
    public static Counterparty Start(int port, IEnumerable<(string Sender, string Target)> sessions, TextWriter log, string input = null)
    {
        var dictionary = AcceptorDictionary();
        var config = $"""
            [DEFAULT]
            ConnectionType=acceptor
            SocketAcceptHost=127.0.0.1
            SocketAcceptPort={port}
            StartTime=00:00:00
            EndTime=00:00:00
            HeartBtInt=30
            ResetOnLogon=Y
            UseDataDictionary=Y
            DataDictionary={dictionary}
            ValidateUserDefinedFields=N
            AllowUnknownMsgFields=Y
            ValidateFieldsOutOfOrder=N
            ValidateFieldsHaveValues=N
            """ + string.Concat(sessions.Select(session => $"""

            [SESSION]
            BeginString=FIX.4.4
            SenderCompID={session.Sender}
            TargetCompID={session.Target}
            """));
        var settings = new SessionSettings(new StringReader(config));
        var counterparty = new Counterparty(log, Input.Load(input ?? Environment.GetEnvironmentVariable("FIX_INPUT"))) { _dictionary = dictionary };
        counterparty._acceptor = new ThreadedSocketAcceptor(counterparty, new MemoryStoreFactory(), settings, new ScreenLogFactory(true, true, true));
        counterparty._acceptor.Start();
        return counterparty;
    }

    /// <summary>
    /// QuickFIXn.FIX44's dictionary, but for the position request (AN), whose fields it takes as given: QUIK sends its
    /// request id and an empty account only, Exante its own request id (20020) only.
    /// </summary>
    private static string AcceptorDictionary()
    {
        var document = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "FIX44.xml"));
        var request = document.Descendants("message").Single(m => (string)m.Attribute("msgtype") == MsgType.REQUEST_FOR_POSITIONS);
        foreach (var item in request.Descendants().Where(e => e.Attribute("required") != null))
            item.SetAttributeValue("required", "N");
        var path = Path.Combine(Path.GetTempPath(), $"FixCounterparty-{Guid.NewGuid():N}.xml");
        document.Save(path);
        return path;
    }

    public void Dispose()
    {
        _acceptor.Stop(true);
        // Disposed now rather than by its finalizer, which would drop a later counterparty's sessions of the same ids.
        _acceptor.Dispose();
        File.Delete(_dictionary);
    }

    public void OnCreate(SessionID sessionID) { }
    public void OnLogon(SessionID sessionID) => _log.WriteLine($"logon {sessionID}");
    public void OnLogout(SessionID sessionID) => _log.WriteLine($"logout {sessionID}");
    public void ToAdmin(Message message, SessionID sessionID) { }
    public void ToApp(Message message, SessionID sessionID) { }

    public void FromAdmin(Message message, SessionID sessionID) => Note(message);

    public void FromApp(Message message, SessionID sessionID)
    {
        Note(message);
        try
        {
            Crack(message, sessionID);
        }
        catch (UnsupportedMessageType)
        {
            _log.WriteLine($"  (no answer to {message.Header.GetString(Tags.MsgType)})");
        }
    }

    private void Note(Message message)
    {
        lock (Received)
            Received.Add(message);
        _log.WriteLine("<- " + message.ToString().Replace('\u0001', '|'));
    }

    private string NextId() => Interlocked.Increment(ref _ids).ToString();

    /// <summary>Whether the security is the one the fields name: each of symbol, id and exchange given must match.</summary>
    private static bool IsAsked(InputSecurity security, FieldMap asked)
        => (!asked.IsSetField(Tags.Symbol) || asked.GetString(Tags.Symbol) == security.Symbol)
           && (!asked.IsSetField(Tags.SecurityID) || asked.GetString(Tags.SecurityID) == security.Id)
           && (!asked.IsSetField(Tags.SecurityExchange) || asked.GetString(Tags.SecurityExchange) == security.Exchange);

    private InputSecurity Find(FieldMap asked) => _input.Securities.FirstOrDefault(s => IsAsked(s, asked));

    public void OnMessage(SecurityListRequest request, SessionID session)
    {
        var found = _input.Securities.Where(s => IsAsked(s, request)).ToArray();
        var list = new SecurityList
        {
            SecurityReqID = request.SecurityReqID,
            SecurityResponseID = new SecurityResponseID(NextId()),
            SecurityRequestResult = new SecurityRequestResult(found.Length == 0 ? SecurityRequestResult.NO_INSTRUMENTS_FOUND_THAT_MATCH_SELECTION_CRITERIA : SecurityRequestResult.VALID_REQUEST),
            TotNoRelatedSym = new TotNoRelatedSym(found.Length),
        };
        foreach (var security in found)
            list.AddGroup(Instrument(security));
        Session.SendToTarget(list, session);
    }

    /// <summary>
    /// The security in both venues' forms: QUIK reads the tick size from RoundLot, the tick cost from MarginRatio, the
    /// lot from ContractMultiplier and the expiry from EndDate; Exante reads its instrument attributes (500 tick size,
    /// 504 lot size, 505 expiry) and ContractMultiplier as the tick's multiplier.
    /// </summary>
    private static SecurityList.NoRelatedSymGroup Instrument(InputSecurity security)
    {
        var instrument = new SecurityList.NoRelatedSymGroup
        {
            Symbol = new Symbol(security.Symbol),
            SecurityID = new SecurityID(security.Id),
            SecurityIDSource = new SecurityIDSource(SecurityIDSource.EXCHANGE_SYMBOL),
        };
        if (security.Exchange != null)
            instrument.SecurityExchange = new SecurityExchange(security.Exchange);
        if (security.Description != null)
            instrument.SecurityDesc = new SecurityDesc(security.Description);
        if (security.SecurityType != null)
            instrument.SecurityType = new SecurityType(security.SecurityType);
        if (security.CfiCode != null)
            instrument.CFICode = new CFICode(security.CfiCode);
        if (security.TickSize.HasValue)
            instrument.RoundLot = new RoundLot(security.TickSize.Value);
        if (security.TickCost.HasValue)
            instrument.MarginRatio = new MarginRatio(security.TickCost.Value);
        if (security.ContractMultiplier.HasValue)
            instrument.ContractMultiplier = new ContractMultiplier(security.ContractMultiplier.Value);
        if (security.Expiration != null)
            instrument.EndDate = new EndDate(security.Expiration);
        foreach (var (type, value) in new[] { (500, security.TickSize?.ToString(CultureInfo.InvariantCulture)), (504, security.LotSize?.ToString(CultureInfo.InvariantCulture)), (505, security.Expiration) })
        {
            if (value != null)
                instrument.AddGroup(new SecurityList.NoRelatedSymGroup.NoInstrAttribGroup { InstrAttribType = new InstrAttribType(type), InstrAttribValue = new InstrAttribValue(value) });
        }
        return instrument;
    }

    /// <summary>A snapshot of each security asked for: its book and its trades; a security it does not know is refused.</summary>
    public void OnMessage(MarketDataRequest request, SessionID session)
    {
        for (var i = 1; i <= request.NoRelatedSym.Obj; i++)
        {
            var asked = new MarketDataRequest.NoRelatedSymGroup();
            request.GetGroup(i, asked);
            var security = Find(asked);
            if (security == null)
            {
                Session.SendToTarget(new MarketDataRequestReject(request.MDReqID)
                {
                    MDReqRejReason = new MDReqRejReason(MDReqRejReason.UNKNOWN_SYMBOL),
                    Text = new Text($"Unknown security {asked.Symbol.Obj}"),
                }, session);
                continue;
            }

            var snapshot = new MarketDataSnapshotFullRefresh
            {
                MDReqID = request.MDReqID,
                Symbol = new Symbol(security.Symbol),
            };
            if (security.Exchange != null)
                snapshot.SetField(new SecurityExchange(security.Exchange));
            for (var level = 0; level < security.Bids.Count; level++)
                AddEntry(snapshot, MDEntryType.BID, security.Bids[level], level + 1);
            for (var level = 0; level < security.Asks.Count; level++)
                AddEntry(snapshot, MDEntryType.OFFER, security.Asks[level], level + 1);
            foreach (var trade in security.Trades)
                AddEntry(snapshot, MDEntryType.TRADE, trade, 0);
            Session.SendToTarget(snapshot, session);
        }
    }

    private void AddEntry(MarketDataSnapshotFullRefresh snapshot, char type, InputLevel level, int position)
    {
        var entry = new MarketDataSnapshotFullRefresh.NoMDEntriesGroup
        {
            MDEntryType = new MDEntryType(type),
            MDEntryPx = new MDEntryPx(level.Price),
            MDEntrySize = new MDEntrySize(level.Size),
            QuoteEntryID = new QuoteEntryID(NextId()),
        };
        if (position > 0)
            entry.SetField(new MDEntryPositionNo(position));
        snapshot.AddGroup(entry);
    }

    /// <summary>An order the counterparty holds until it is cancelled.</summary>
    private sealed record HeldOrder(SessionID Session, string ClOrdId, string OrderId, string Symbol, char Side, char OrdType, decimal Quantity, decimal? Price, string Account);

    /// <summary>An order for a security of the input is accepted (New) and held; any other is rejected.</summary>
    public void OnMessage(NewOrderSingle order, SessionID session)
    {
        var clOrdId = order.ClOrdID.Obj;
        var account = order.IsSetAccount() ? order.Account.Obj : null;
        var security = Find(order);
        if (security == null)
        {
            var rejected = Report(new HeldOrder(session, clOrdId, "NONE", order.Symbol.Obj, order.Side.Obj, order.OrdType.Obj, order.OrderQty.Obj, null, account),
                ExecType.REJECTED, OrdStatus.REJECTED, 0);
            rejected.Text = new Text($"Unknown security {order.Symbol.Obj}");
            Session.SendToTarget(rejected, session);
            return;
        }

        var held = new HeldOrder(session, clOrdId, "ord-" + clOrdId, security.Symbol, order.Side.Obj, order.OrdType.Obj, order.OrderQty.Obj,
            order.IsSetPrice() ? order.Price.Obj : null, account);
        _orders[clOrdId] = held;
        Session.SendToTarget(Report(held, ExecType.NEW, OrdStatus.NEW, held.Quantity), session);
    }

    /// <summary>A held order is cancelled (its quantity left unfilled); one it does not hold is refused.</summary>
    public void OnMessage(OrderCancelRequest cancel, SessionID session)
    {
        if (!_orders.TryRemove(cancel.OrigClOrdID.Obj, out var held))
        {
            Session.SendToTarget(new OrderCancelReject(new OrderID("NONE"), cancel.ClOrdID, cancel.OrigClOrdID, new OrdStatus(OrdStatus.REJECTED),
                new CxlRejResponseTo(CxlRejResponseTo.ORDER_CANCEL_REQUEST)) { Text = new Text("Unknown order") }, session);
            return;
        }

        var report = Report(held with { ClOrdId = cancel.ClOrdID.Obj }, ExecType.CANCELED, OrdStatus.CANCELED, 0);
        report.OrigClOrdID = new OrigClOrdID(held.ClOrdId);
        Session.SendToTarget(report, session);
    }

    /// <summary>The status of each order the session holds.</summary>
    public void OnMessage(OrderMassStatusRequest request, SessionID session)
    {
        foreach (var held in _orders.Values.Where(o => o.Session.Equals(session)))
        {
            var report = Report(held, ExecType.ORDER_STATUS, OrdStatus.NEW, held.Quantity);
            report.MassStatusReqID = request.MassStatusReqID;
            Session.SendToTarget(report, session);
        }
    }

    private ExecutionReport Report(HeldOrder order, char execType, char status, decimal leaves)
    {
        var report = new ExecutionReport(new OrderID(order.OrderId), new ExecID(NextId()), new ExecType(execType), new OrdStatus(status), new Symbol(order.Symbol),
            new Side(order.Side), new LeavesQty(leaves), new CumQty(0), new AvgPx(0))
        {
            ClOrdID = new ClOrdID(order.ClOrdId),
            OrdType = new OrdType(order.OrdType),
            OrderQty = new OrderQty(order.Quantity),
            TransactTime = new TransactTime(DateTime.UtcNow),
        };
        if (order.Price.HasValue)
            report.Price = new Price(order.Price.Value);
        if (order.Account != null)
            report.Account = new Account(order.Account);
        return report;
    }

    /// <summary>
    /// QUIK's request: for each account asked for (an empty account: all), a report of its money and one of each of
    /// its positions. Exante's request (its id in 20020): its portfolio rows.
    /// </summary>
    public void OnMessage(RequestForPositions request, SessionID session)
    {
        if (request.IsSetField(PortfolioRequestId))
        {
            SendPortfolioRows(request.GetString(PortfolioRequestId), session);
            return;
        }

        var asked = request.IsSetAccount() ? request.Account.Obj : string.Empty;
        foreach (var account in _input.Accounts.Where(a => asked.Length == 0 || a.Account == asked))
        {
            var money = PositionReport(request, account);
            if (account.Currency != null)
                money.Currency = new Currency(account.Currency);
            foreach (var (type, amount) in new[] { ("CASH", account.Cash), ("PFMD", account.BlockedMargin), ("CBPL", account.ClosedPnl), ("OPYP", account.OpenPnl) })
                money.AddGroup(new PositionReport.NoPosAmtGroup { PosAmtType = new PosAmtType(type), PosAmt = new PosAmt(amount) });
            Session.SendToTarget(money, session);

            foreach (var position in account.Positions)
            {
                var report = PositionReport(request, account);
                report.Symbol = new Symbol(position.Symbol);
                if (_input.Securities.FirstOrDefault(s => s.Symbol == position.Symbol)?.Exchange is { } exchange)
                    report.SecurityExchange = new SecurityExchange(exchange);
                report.AddGroup(new PositionReport.NoPositionsGroup { PosType = new PosType("TQPP"), LongQty = new LongQty(position.Quantity) });
                Session.SendToTarget(report, session);
            }
        }
    }

    private PositionReport PositionReport(RequestForPositions request, InputAccount account)
    {
        var report = new PositionReport
        {
            PosMaintRptID = new PosMaintRptID(NextId()),
            Account = new Account(account.Account),
        };
        if (request.IsSetPosReqID())
            report.PosReqID = request.PosReqID;
        return report;
    }

    /// <summary>
    /// Exante's portfolio rows (UASR), each with the account's currency, net value and blocked margin: one per
    /// position (its quantity long or short, average price and open profit), then the currency's own row with the
    /// account's open profit.
    /// </summary>
    private void SendPortfolioRows(string requestId, SessionID session)
    {
        foreach (var account in _input.Accounts)
        {
            foreach (var position in account.Positions)
            {
                var row = PortfolioRow(requestId, account, position.Symbol, _input.Securities.FirstOrDefault(s => s.Symbol == position.Symbol)?.Id ?? position.Symbol);
                row.SetField(new LongQty(Math.Max(position.Quantity, 0)));
                row.SetField(new ShortQty(Math.Max(-position.Quantity, 0)));
                row.SetField(new AvgPx(position.AveragePrice));
                row.SetField(new DecimalField(20030, position.OpenPnl));
                Session.SendToTarget(row, session);
            }

            var currency = PortfolioRow(requestId, account, account.Currency, account.Currency);
            currency.SetField(new DecimalField(20030, account.OpenPnl));
            Session.SendToTarget(currency, session);
        }
    }

    private static Message PortfolioRow(string requestId, InputAccount account, string symbol, string securityId)
    {
        var row = new Message();
        row.Header.SetField(new MsgType("UASR"));
        row.SetField(new StringField(PortfolioRequestId, requestId));
        row.SetField(new Account(account.Account));
        row.SetField(new StringField(20023, account.Currency));
        row.SetField(new Symbol(symbol));
        row.SetField(new SecurityID(securityId));
        row.SetField(new TotalNetValue(account.Cash));
        row.SetField(new DecimalField(20040, account.BlockedMargin));
        return row;
    }
}
