// Stand-in: the broker's side of a FIX 4.4 session, on QuickFIXn's acceptor, answering the connector's requests
// with one security (SBER on MOEX), its book and a trade, orders it accepts and cancels, and one position.
using QuickFix;
using QuickFix.Fields;
using QuickFix.FIX44;
using QuickFix.Logger;
using QuickFix.Store;
using Message = QuickFix.Message;

namespace FixCounterparty;

public sealed class Counterparty : MessageCracker, IApplication, IDisposable
{
    public const string Symbol = "SBER";
    public const string Exchange = "MOEX";

    private readonly TextWriter _log;
    private ThreadedSocketAcceptor _acceptor;
    private int _ids;

    private Counterparty(TextWriter log) => _log = log;

    /// <summary>Every message received, in order.</summary>
    public List<Message> Received { get; } = new();

    /// <summary>Listens on 127.0.0.1:port for the sessions given as (our CompID, the connector's CompID).</summary>
    public static Counterparty Start(int port, IEnumerable<(string Sender, string Target)> sessions, TextWriter log)
    {
        var dictionary = Path.Combine(AppContext.BaseDirectory, "FIX44.xml");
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
        var counterparty = new Counterparty(log);
        counterparty._acceptor = new ThreadedSocketAcceptor(counterparty, new MemoryStoreFactory(), settings, new ScreenLogFactory(true, true, true));
        counterparty._acceptor.Start();
        return counterparty;
    }

    public void Dispose() => _acceptor.Stop(true);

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

    public void OnMessage(SecurityListRequest request, SessionID session)
    {
        var list = new SecurityList
        {
            SecurityReqID = request.SecurityReqID,
            SecurityResponseID = new SecurityResponseID(NextId()),
            SecurityRequestResult = new SecurityRequestResult(SecurityRequestResult.VALID_REQUEST),
            TotNoRelatedSym = new TotNoRelatedSym(1),
        };
        var instrument = new SecurityList.NoRelatedSymGroup
        {
            Symbol = new QuickFix.Fields.Symbol(Symbol),
            SecurityID = new SecurityID(Symbol),
            SecurityIDSource = new SecurityIDSource(SecurityIDSource.EXCHANGE_SYMBOL),
            SecurityExchange = new SecurityExchange(Exchange),
            SecurityDesc = new SecurityDesc("Sberbank"),
            SecurityType = new SecurityType(SecurityType.COMMON_STOCK),
            CFICode = new CFICode("ESXXXX"),
            RoundLot = new RoundLot(0.01m),
        };
        // Exante's dialect: tick size (500) and lot size (504) as instrument attributes.
        foreach (var (type, value) in new[] { (500, "0.01"), (504, "1") })
            instrument.AddGroup(new SecurityList.NoRelatedSymGroup.NoInstrAttribGroup { InstrAttribType = new InstrAttribType(type), InstrAttribValue = new InstrAttribValue(value) });
        list.AddGroup(instrument);
        Session.SendToTarget(list, session);
    }

    public void OnMessage(MarketDataRequest request, SessionID session)
    {
        var snapshot = new MarketDataSnapshotFullRefresh
        {
            MDReqID = request.MDReqID,
            Symbol = new QuickFix.Fields.Symbol(Symbol),
        };
        snapshot.SetField(new SecurityExchange(Exchange));
        AddEntry(snapshot, MDEntryType.BID, 300.10m, 5, 1);
        AddEntry(snapshot, MDEntryType.OFFER, 300.20m, 7, 1);
        AddEntry(snapshot, MDEntryType.TRADE, 300.15m, 2, 0);
        Session.SendToTarget(snapshot, session);
    }

    private void AddEntry(MarketDataSnapshotFullRefresh snapshot, char type, decimal price, decimal size, int position)
    {
        var entry = new MarketDataSnapshotFullRefresh.NoMDEntriesGroup
        {
            MDEntryType = new MDEntryType(type),
            MDEntryPx = new MDEntryPx(price),
            MDEntrySize = new MDEntrySize(size),
            QuoteEntryID = new QuoteEntryID(NextId()),
        };
        if (position > 0)
            entry.SetField(new MDEntryPositionNo(position));
        snapshot.AddGroup(entry);
    }

    public void OnMessage(NewOrderSingle order, SessionID session)
    {
        var report = Report(order.ClOrdID.Obj, null, "ord-" + order.ClOrdID.Obj,
            ExecType.NEW, OrdStatus.NEW, order.Side.Obj, order.OrdType.Obj, order.OrderQty.Obj, order.OrderQty.Obj);
        if (order.IsSetPrice())
            report.Price = order.Price;
        if (order.IsSetAccount())
            report.Account = order.Account;
        Session.SendToTarget(report, session);
    }

    public void OnMessage(OrderCancelRequest cancel, SessionID session)
    {
        var report = Report(cancel.ClOrdID.Obj, cancel.OrigClOrdID.Obj, "ord-" + cancel.OrigClOrdID.Obj,
            ExecType.CANCELED, OrdStatus.CANCELED, cancel.Side.Obj, OrdType.LIMIT, cancel.IsSetOrderQty() ? cancel.OrderQty.Obj : 0, 0);
        Session.SendToTarget(report, session);
    }

    private ExecutionReport Report(string clOrdId, string origClOrdId, string orderId, char execType, char status, char side, char ordType, decimal qty, decimal leaves)
    {
        var report = new ExecutionReport(new OrderID(orderId), new ExecID(NextId()), new ExecType(execType), new OrdStatus(status), new QuickFix.Fields.Symbol(Symbol),
            new Side(side), new LeavesQty(leaves), new CumQty(0), new AvgPx(0))
        {
            ClOrdID = new ClOrdID(clOrdId),
            Symbol = new QuickFix.Fields.Symbol(Symbol),
            OrdType = new OrdType(ordType),
            OrderQty = new OrderQty(qty),
            TransactTime = new TransactTime(DateTime.UtcNow),
        };
        if (origClOrdId != null)
            report.OrigClOrdID = new OrigClOrdID(origClOrdId);
        return report;
    }

    public void OnMessage(RequestForPositions request, SessionID session)
    {
        var report = new PositionReport
        {
            PosMaintRptID = new PosMaintRptID(NextId()),
            Account = new Account(request.IsSetAccount() ? request.Account.Obj : "run-account"),
            Symbol = new QuickFix.Fields.Symbol(Symbol),
            SecurityExchange = new SecurityExchange(Exchange),
        };
        if (request.IsSetPosReqID())
            report.PosReqID = request.PosReqID;
        report.AddGroup(new PositionReport.NoPositionsGroup { PosType = new PosType("TQPP"), LongQty = new LongQty(10) });
        Session.SendToTarget(report, session);
    }
}
