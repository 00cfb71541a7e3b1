/*
 * Adapts a NinjaTrader Client and a NinjaServer listener to the OBVENO IDataFeedConnector
 * contract. Connect wires NinjaServer callbacks that deliver pipe-delimited strings, which are
 * parsed into Order, MyTrade, Portfolio and Position objects kept in in-memory lists, and it
 * starts a background thread that polls the Client for realized PnL and positions. Outgoing
 * requests such as registering, cancelling and closing are sent as text commands through
 * Client.Command. A string-keyed dictionary links each client-side order key to its Order
 * instance, so later order callbacks update that same object. Shared lists are guarded by locking
 * the list object itself, and Connect must run first because the trading calls return without
 * sending while _isConnected is false.
 */
using Utils.Common.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using OBVENO.DataFeedsCore;
using NinjaTrader.Client;
using Utils.Common.Localization;
using Utils.Common.Logging;
using Utils.Common.Extensions;
using Utils.Common.Collections.Synchronized;
using System.Threading;
using System.Text;
using System.Threading.Tasks;

namespace BRARIVIA.NinjaTrader
{
    /// <summary>
    /// Implements both the feed contract and logging; the logging helpers (LogInfo, LogError) come
    /// from BaseLoggerSource.
    /// </summary>
    public class NinjaConnector : BaseLoggerSource, OBVENO.DataFeedsCore.IDataFeedConnector, ILoggerSource
    {
        /// <summary>
        /// Filled by Connect as the local offset from UTC in whole seconds; at UTC+3 this gives
        /// 10800, and west of UTC it is negative.
        /// </summary>
        public int TimeDiff = 0;
        public List<long> Connections = new List<long>();
        /// <summary>
        /// Keyed by the hash from GenerateTransId, so UpdateSubscription registers a security only
        /// once; two securities whose codes hash to the same value share one entry.
        /// </summary>
        public Dictionary<long, OBVENO.DataFeedsCore.Security> RegisterSecurities = new Dictionary<long, OBVENO.DataFeedsCore.Security>();
        #region Private fields
        /// <summary>
        /// Set true at the end of Connect and false in Disconnect; RegisterOrder, CancelOrder,
        /// ModifyOrder and ClosePosition return immediately while it is false.
        /// </summary>
        bool _isConnected = false;
        
        /// <summary>
        /// Replaced on every Connect; the previous instance is stopped first so two servers never
        /// deliver callbacks at once.
        /// </summary>
        NinjaServer _connector;
        /// <summary>
        /// A null value means no monitor is running: Connect starts a thread only when this is
        /// null, and Disconnect sets it back to null after cancelling the token.
        /// </summary>
        Thread _portfoliosThread;
       
        CancellationTokenSource _ctsPortfolioMon;
        bool m_allowUpdatePositionsPnL;
        /// <summary>
        /// Holds combined subscription flags per security; Subscribe ORs new flags in and
        /// Unsubscribe clears them with AND-NOT.
        /// </summary>
        private readonly SyncDictionary<OBVENO.DataFeedsCore.Security, OBVENO.DataFeedsCore.SubscriptionType> _subscriptions = new SyncDictionary<OBVENO.DataFeedsCore.Security, OBVENO.DataFeedsCore.SubscriptionType>();

        #endregion

        public NinjaConnector()
        {
            // Trades, market depth and best bid/ask events stay silent until a caller sets this to
            // true, though bid/ask updates still refresh position PnL.
            MarketDataStreamEnabled = false;
        }

        #region Properties

        public bool AllowUpdatePositionsPnL
        {
            get { return m_allowUpdatePositionsPnL; }
            set { m_allowUpdatePositionsPnL = value; }
        }

        string m_path;

        public string DataPath
        {
            get { return m_path; }
            set
            {
                m_path = value;
            }
        }

        #endregion

        #region IDataFeedConnector Members

        /// <summary>
        /// Not supported by this connector; both accessors throw NotImplementedException.
        /// </summary>
        public IEntityFactory Factory
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public event Action<OBVENO.DataFeedsCore.SecurityFilter, Exception, IEnumerable<OBVENO.DataFeedsCore.Security>> SearchSecuritiesResult;
        public event Action<OBVENO.DataFeedsCore.Security, Exception> RegisterSecurityResult; 

        public event Action Connected;
        public event Action Disconnected;
        public event Action<OBVENO.DataFeedsCore.News> NewNews; 	
        public event Action<OBVENO.DataFeedsCore.MarketDepth> BestBidAskUpdates;
        public event Action<IEnumerable<OBVENO.DataFeedsCore.MarketDepth>> MarketDepthsUpdate;
        public event Action<IEnumerable<OBVENO.DataFeedsCore.Trade>> NewTrades;
        public event Action<OBVENO.DataFeedsCore.Security> SecurityChanged;
        public event Action<Exception> Error;
        public event Action<IEnumerable<OBVENO.DataFeedsCore.MyTrade>> NewMyTrades;
        public event Action<IEnumerable<OBVENO.DataFeedsCore.Order>> NewOrders;
        public event Action<IEnumerable<OBVENO.DataFeedsCore.Position>> NewPositions;
        public event Action<IEnumerable<OBVENO.DataFeedsCore.Portfolio>> NewPortfolios;
        public event Action<IEnumerable<OBVENO.DataFeedsCore.Security>> NewSecurities;
        public event Action<string, OBVENO.DataFeedsCore.Order> OrdersRegisterFailed;
        public event Action<string, OBVENO.DataFeedsCore.Order> OrdersCancelFailed;
        public event Action<OBVENO.DataFeedsCore.Order, OBVENO.DataFeedsCore.Order, string> OrderModifyFailed;
        public event Action<OBVENO.DataFeedsCore.Order> OrderChanged;
        public event Action<IEnumerable<OBVENO.DataFeedsCore.Portfolio>> PortfoliosChanged;
        public event Action<IEnumerable<OBVENO.DataFeedsCore.Position>> PositionsChanged;

		/// <summary>
		/// Fixed capability flags reported to the host; none of them depends on the connection
		/// state.
		/// </summary>
		public bool IsSupportedServerOCO { get { return true; } }
		public bool IsSupportedStopOrders { get { return true; } }
		public bool IsSupportedTradingFunctions { get { return true; } }
        public bool IsConnected { get { return _isConnected; } }
        /// <summary>
        /// _isConnecting and _isDisconnecting are readonly and never assigned, so these two
        /// properties always return false.
        /// </summary>
        public bool IsConnecting { get { return _isConnecting; } }
        public bool IsDisconnecting { get { return _isDisconnecting; } }
        public bool IsSupportedRussianMarket { get { return false; } }
        public bool IsSupportedAmericanFutures { get { return true; } }
        public bool IsSupportedAmericanStocks { get { return true; } }
        public bool IsSupportedCrypto { get { return false; } }
        public bool IsSupportedMaxOrderCalculation { get { return false; } }
        public bool MarketDataStreamEnabled { get; set; }

		/// <summary>
		/// No routing choices are offered; callers always get an empty sequence.
		/// </summary>
		public IEnumerable<string> GetRoutes(OBVENO.DataFeedsCore.Security security)
        {
            return new string[0];
        }

        public IEnumerable<OBVENO.DataFeedsCore.Portfolio> GetPortfolios(OBVENO.DataFeedsCore.Security security)
        {
            // Зона ответственности брокера (а какие портфели могут открывать позиции по данному инструменту)
            return Portfolios;
        }

        /// <summary>
        /// One Client instance lives for the connector's whole lifetime and is reused across
        /// Connect/Disconnect cycles for commands and polling queries.
        /// </summary>
        readonly Client _client = new Client();

        /// <summary>
        /// Holds instrument codes, not accounts: position callbacks and UpdateSubscription add
        /// codes here, and the poller queries each code against each portfolio.
        /// </summary>
        readonly List<string> _ordersPortfolios = new List<string>();

        readonly List<OBVENO.DataFeedsCore.Portfolio> _portfolios = new List<OBVENO.DataFeedsCore.Portfolio>();
        public IEnumerable<OBVENO.DataFeedsCore.Security> Securities
        {
            get
            {
                // Returns a copy so callers can enumerate while callbacks add securities, but the
                // copy is taken without locking _securities.
                return _securities.ToList();
            }
        }
        /// <summary>
        /// Portfolios, MyTrades, Orders and Positions return the live lists, so callers enumerating
        /// them race with callback threads that add items.
        /// </summary>
        public IEnumerable<OBVENO.DataFeedsCore.Portfolio> Portfolios { get { return _portfolios; } }
        
        readonly List<OBVENO.DataFeedsCore.Order> _orders = new List<OBVENO.DataFeedsCore.Order>();
        readonly List<OBVENO.DataFeedsCore.Security> _securities = new List<OBVENO.DataFeedsCore.Security>();

        readonly List<OBVENO.DataFeedsCore.MyTrade> _myTrades = new List<OBVENO.DataFeedsCore.MyTrade>();
        readonly List<OBVENO.DataFeedsCore.Position> _positions = new List<OBVENO.DataFeedsCore.Position>();

        public IEnumerable<OBVENO.DataFeedsCore.MyTrade> MyTrades { get { return _myTrades; } }
        public IEnumerable<OBVENO.DataFeedsCore.Order> Orders { get { return _orders; } }
        public IEnumerable<OBVENO.DataFeedsCore.Position> Positions { get { return _positions; } }

        /// <summary>
        /// Сторонняя база идентификаторов ордеров 
        /// </summary>
        readonly SyncDictionary<string, OBVENO.DataFeedsCore.Order> _tempOrderDictionary = new SyncDictionary<string, OBVENO.DataFeedsCore.Order>();

        /// <summary>
        /// Finds a security by exact, case-sensitive Code or creates a bare one whose Code,
        /// Instrument and SecurityId all equal the code; new ones are added and announced through
        /// NewSecurities while _securities is still locked.
        /// </summary>
        private OBVENO.DataFeedsCore.Security GetSecurity(string code)
        {
            OBVENO.DataFeedsCore.Security security;

            lock (_securities)
                security = _securities.FirstOrDefault(_ => _.Code == code);

            // The lookup and the insertion use separate locks, so two threads asking for the same
            // unknown code at once can both create an entry.
            if (security == null)
            {
                security = new OBVENO.DataFeedsCore.Security
                {
                    Code = code,
                    Instrument = code,
                    SecurityId = code
                };

                lock (_securities)
                {
                    _securities.Add(security);
                    NewSecurities?.Invoke(new[] { security });
                }
            }

            return security;
        }

        /// <summary>
        /// Runs on the background thread started by Connect; each cycle refreshes ClosedPnL for
        /// every known portfolio and then reconciles positions for every code and portfolio pair.
        /// </summary>
        private void TaskPortfolioMonitoring()
        {
            try
            {
                CancellationToken stop = _ctsPortfolioMon.Token;

                // Called once with 0 before the loop starts; only this call sits outside the
                // per-cycle try, so a failure here ends the thread through the outer catch.
                _client.ConfirmOrders(0);

                // The loop polls every 100 ms until Disconnect cancels the token. An exception in
                // a cycle is logged and the next cycle polls again.
                while (false == stop.IsCancellationRequested)
                {
                    Thread.Sleep(100);

                    try
                    {
                        List<string> ports;
                        List<OBVENO.DataFeedsCore.Portfolio> orderPorts;

                        // Snapshots are taken so that the slow Client queries below run without
                        // holding either list lock.
                        lock (_ordersPortfolios)
                            ports = _ordersPortfolios.ToList();

                        lock (_portfolios)
                            orderPorts = _portfolios.ToList();

                        // Обновление ClosedPL для всех портфелей
                        foreach (var _portfolio in orderPorts)
                        {
                            // The realized PnL from the client is a double converted to decimal;
                            // this assignment raises no PortfoliosChanged event.
                            _portfolio.ClosedPnL = Convert.ToDecimal(_client.RealizedPnL(_portfolio.AccountID));
                        }

                        //Обновление позиций на портфелях
                        PortfolioManagment(ports, orderPorts);
                    }
                    catch (Exception ex)
                    {
                        this.LogError(string.Empty, ex);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached only when something outside the per-cycle try throws; the thread then
                // ends and Connect will not restart it while _portfoliosThread is non-null.
                this.LogError(string.Empty, ex);
            }
        }

        /// <summary>
        /// For a security that was never subscribed, TryGetValue leaves result at the default
        /// SubscriptionType value, and that value is returned.
        /// </summary>
        public OBVENO.DataFeedsCore.SubscriptionType GetSubscription(OBVENO.DataFeedsCore.Security security)
        {
            _subscriptions.TryGetValue(security, out var result);
            return result;
        }

        /// <summary>
        /// Обновление позиций на портфелях
        /// </summary>
        /// <param name="ports"></param>
        private void PortfolioManagment(IEnumerable<string> ports, List<OBVENO.DataFeedsCore.Portfolio> orderPorts)
        {
            // Queries every code against every portfolio, so 3 codes and 2 accounts mean 6
            // MarketPosition and 6 AvgEntryPrice calls per 100 ms cycle.
            foreach (var port in ports)
            {
                foreach (var por in orderPorts)
                {
                    var pos = _client.MarketPosition(port, por.AccountID);
                    var avprice = Convert.ToDecimal(_client.AvgEntryPrice(port, por.AccountID));

                    OBVENO.DataFeedsCore.Position p;

                    lock (_positions)
                    {
                        // Positions are matched by portfolio reference and case-sensitive security
                        // code, so one Position exists per account and code pair.
                        p = _positions.FirstOrDefault(_ => _.Portfolio == por && _.Security.Code == port);

                        if (p == null)
                        {
                            // A Position is created for every pair on first sight, even when the
                            // reported volume is 0.
                            p = new OBVENO.DataFeedsCore.Position
                            {
                                Portfolio = por,
                                Volume = pos,
                                AveragePrice = avprice
                            };

                            // GetSecurity takes the _securities lock while _positions is held, and
                            // it may raise NewSecurities from inside this lock.
                            var s = GetSecurity(port);
                            p.Security = s;

                            _positions.Add(p);

                            NewPositions?.Invoke(new List<OBVENO.DataFeedsCore.Position> { p } );
                            // Runs after NewPositions so listeners already know the position
                            // before any PnL-driven PositionsChanged arrives.
                            UpdatePositionPl(p);

                            // A freshly created position already holds the current values, so the
                            // comparison below is skipped.
                            continue;
                        }

                        var changed = false;

                        if (p.Volume != pos)
                        {
                            p.Volume = pos;
                            changed = true;
                        }

                        if (p.AveragePrice != avprice)
                        {
                            p.AveragePrice = avprice;
                            changed = true;
                        }

                        if (changed)
                        {
                            // UpdatePositionPl may itself raise PositionsChanged when the PnL
                            // moved, so a listener can receive this position twice in one cycle.
                            UpdatePositionPl(p);
                            PositionsChanged?.Invoke(new List<OBVENO.DataFeedsCore.Position> { p });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces any previous NinjaServer, ensures the polling thread runs, subscribes all
        /// callbacks, starts listening and raises Connected, in that order.
        /// </summary>
        public void Connect()
        {
            this.TimeDiff = (int)(DateTime.Now - DateTime.UtcNow).TotalSeconds;

            // A Connected(0) result of -1 only causes a log line; connection proceeds the same way
            // either way.
            if (_client.Connected(0) == -1)
                this.LogInfo("Инициализация нового подлкючения!");

            if (_connector != null)
                _connector.StopServer();

            // Calling Connect again without Disconnect keeps the existing polling thread and
            // cancellation source.
            if (_portfoliosThread == null)
            {
                _ctsPortfolioMon = new CancellationTokenSource();
                _portfoliosThread = new Thread(TaskPortfolioMonitoring) { IsBackground = true};
                _portfoliosThread.Start();
            }

            _connector = new NinjaServer();
            _connector.OnNewPortfolio += OnNewPortfolioCallBack;
            _connector.OnNewPositions += OnNewPositionsCallBack;

            // Each incoming string describes one order; entries are parsed into a temporary list
            // first and only then merged into _orders under a single lock.
            _connector.OnNewOrders += (nuevasOrdenes) =>
                                          {
                                              try
                                              {
                                                  var ordenespasadase = new List<Tuple<string, OBVENO.DataFeedsCore.Order>>();

                                                  foreach (var orden in nuevasOrdenes)
                                                  {
                                                      // Empty entries are skipped, but any other malformed
                                                      // entry throws to the catch below, so the remaining
                                                      // entries of that batch are dropped.
                                                      if (string.IsNullOrEmpty(orden)) continue;

                                                      // Fields are compared lowercased, while the id
                                                      // (field 0) and the error text (field 13) are split
                                                      // from the original string and keep their case.
                                                      var x = orden.ToLower().Split('|');

                                                      var id_orden = orden.Split('|')[0];
                                                      var cuenta = x[1];
                                                      var insid = x[2].ToUpper();
                                                      // Field 3 is the filled amount and field 4 the
                                                      // total; with 1 and 3 the order gets QuantityToFill
                                                      // 3 and Unfilled 2.
                                                      var amountreal = Convert.ToInt32(x[3]);
                                                      var amount = Convert.ToInt32(x[4]);
                                                      var oco = x[5];
                                                      var precio = Convert.ToDecimal(x[6]);
                                                      var precioStop = Convert.ToDecimal(x[7]);
                                                      var pxcio = x[8];
                                                      var ocurreal = x[9];
                                                      var txt = x[10];
                                                      // Field 11 is whole seconds since 1970-01-01, so 60
                                                      // gives 00:01:00 on that day; values outside the
                                                      // Int32 range throw.
                                                      var fecha = new System.DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(Convert.ToInt32(x[11]));
                                                      string bkrtxt = x[12];
                                                      // The tags and markers are stripped from field 13
                                                      // and the rest becomes the key into
                                                      // _tempOrderDictionary; when nothing is left, the
                                                      // order id becomes the key instead.
                                                      string error = orden.Split('|')[13].Replace("<ErrorCode>",string.Empty)
                                                                                        .Replace("</ErrorCode>",string.Empty)
                                                                                        .Replace("NoError",string.Empty)
                                                                                        .Replace("<Error>",string.Empty)
                                                                                        .Replace(Environment.NewLine,string.Empty)
                                                                                        .Replace("</State>", "")
                                                                                        .Replace("</OrderState>", "")

                                                                                        .Replace("</Error>", "");

                                                      if (error == string.Empty)
                                                          error = id_orden;

                                                      OBVENO.DataFeedsCore.Portfolio port;

                                                      // The account is matched case-insensitively; an
                                                      // unknown account leaves Portfolio null on the
                                                      // order.
                                                      lock (_portfolios)
                                                          port = _portfolios.FirstOrDefault(_ => _.AccountID.ToLower() == cuenta);

                                                      var sec = GetSecurity(insid);

                                                      // buy or sell
                                                      var _dir = OBVENO.DataFeedsCore.OrderDirections.Buy;
                                                      // Any action text other than "sell" is treated as
                                                      // Buy.
                                                      if (pxcio == "sell")
                                                          _dir = OBVENO.DataFeedsCore.OrderDirections.Sell;

                                                      OBVENO.DataFeedsCore.OrderStates estado = OBVENO.DataFeedsCore.OrderStates.None;

                                                      // State texts outside these three groups leave the
                                                      // order in OrderStates.None.
                                                      if (ocurreal == "rejected" || ocurreal == "unknown")
                                                          estado = OBVENO.DataFeedsCore.OrderStates.Failed;
                                                      else if (ocurreal == "accepted" || ocurreal == "working" || ocurreal == "partfilled")
                                                          estado = OBVENO.DataFeedsCore.OrderStates.Active;
                                                      else if (ocurreal == "filled" || ocurreal == "terminated")
                                                          estado = OBVENO.DataFeedsCore.OrderStates.Done;

                                                      OBVENO.DataFeedsCore.OrderTypes posnegociacion = OBVENO.DataFeedsCore.OrderTypes.Market;

                                                      // Both "stopmarket" and "stop" map to Stop, matching
                                                      // the two spellings RegisterOrder sends depending on
                                                      // NinjaServer.IsNinja8; unknown type texts fall back
                                                      // to Market.
                                                      if (txt == "limit")
                                                          posnegociacion = OBVENO.DataFeedsCore.OrderTypes.Limit;
                                                      else if (txt == "stopmarket" || txt == "stop")
                                                          posnegociacion = OBVENO.DataFeedsCore.OrderTypes.Stop;
                                                      else if (txt == "stoplimit")
                                                          posnegociacion = OBVENO.DataFeedsCore.OrderTypes.StopLimit;


                                                      // Orders default to expiring today, and field 12
                                                      // equal to "oto" clears the expiry; RegisterOrder
                                                      // sends null expiry as "day" and any date as "gtc".
                                                      var fechaExpiracion = (DateTime?)DateTime.Today;
                                                      if (bkrtxt == "oto")
                                                          fechaExpiracion = null;

                                                      OBVENO.DataFeedsCore.Order order = new OBVENO.DataFeedsCore.Order
                                                      {
                                                          Portfolio = port,
                                                          Security = sec,
                                                          Direction = _dir,
                                                          Id = id_orden,
                                                          State = estado,
                                                          Type = posnegociacion,
                                                          OCOGroup = oco,
                                                          ExpiryDate = fechaExpiracion,
                                                          Price = precio,
                                                          TriggerPrice = precioStop,
                                                          QuantityToFill = amount,
                                                          Unfilled = amount - amountreal,
                                                          Time = fecha
                                                      };

                                                      ordenespasadase.Add(new Tuple<string, OBVENO.DataFeedsCore.Order>(error, order));
                                                  }

                                                  var ordenespasadas = new List<OBVENO.DataFeedsCore.Order>();
                                                  var ordenesModificadas = new List<OBVENO.DataFeedsCore.Order>();

                                                  // Orders whose key is unseen are added both to
                                                  // _orders and to the dictionary; known keys update
                                                  // the stored instance field by field so references
                                                  // held by listeners stay valid.
                                                  lock (_orders)
                                                  {
                                                      foreach (var order in ordenespasadase)
                                                      {
                                                          // если ордера не существует
                                                          if (!_tempOrderDictionary.ContainsKey(order.Item1))
                                                          {
                                                              ordenespasadas.Add(order.Item2);
                                                              _orders.Add(order.Item2);

                                                              _tempOrderDictionary.Add(order.Item1, order.Item2);
                                                          }
                                                          else
                                                          {
                                                              var neworder = order.Item2;
                                                              var order1 = _tempOrderDictionary[order.Item1];

                                                              // The id is copied unconditionally, and a changed id
                                                              // alone does not mark the order as changed.
                                                              order1.Id = neworder.Id;

                                                              var changed = false;

                                                              // ордер уже есть, проверяем все парамтеры
                                                              if (order1.State != neworder.State)
                                                              {
                                                                  changed = true;
                                                                  order1.State = neworder.State;
                                                              }

                                                              if (order1.Type != neworder.Type)
                                                              {
                                                                  changed = true;
                                                                  order1.Type = neworder.Type;
                                                              }

                                                              if (order1.Price != neworder.Price)
                                                              {
                                                                  changed = true;
                                                                  order1.Price = neworder.Price;
                                                              }

                                                              if (order1.TriggerPrice != neworder.TriggerPrice)
                                                              {
                                                                  changed = true;
                                                                  order1.TriggerPrice = neworder.TriggerPrice;
                                                              }

                                                              if (order1.QuantityToFill != neworder.QuantityToFill)
                                                              {
                                                                  changed = true;
                                                                  order1.QuantityToFill = neworder.QuantityToFill;
                                                              }

                                                              if (order1.Unfilled != neworder.Unfilled)
                                                              {
                                                                  changed = true;
                                                                  order1.Unfilled = neworder.Unfilled;
                                                              }

                                                              if (order1.Time != neworder.Time)
                                                              {
                                                                  changed = true;
                                                                  order1.Time = neworder.Time;
                                                              }

                                                              if (order1.Direction != neworder.Direction)
                                                              {
                                                                  changed = true;
                                                                  order1.Direction = neworder.Direction;
                                                              }

                                                              if (order1.OCOGroup != neworder.OCOGroup)
                                                              {
                                                                  changed = true;
                                                                  order1.OCOGroup = neworder.OCOGroup;
                                                              }

                                                              // Portfolio and Security are compared by reference;
                                                              // GetSecurity and the portfolio lookup return shared
                                                              // instances, so equal codes normally compare equal.
                                                              if (order1.Portfolio != neworder.Portfolio)
                                                              {
                                                                  changed = true;
                                                                  order1.Portfolio = neworder.Portfolio;
                                                              }

                                                              if (order1.Security != neworder.Security)
                                                              {
                                                                  changed = true;
                                                                  order1.Security = neworder.Security;
                                                              }

                                                              if (changed)
                                                                  ordenesModificadas.Add(order1);
                                                          }
                                                      }
                                                  }

                                                  // Events are raised after the _orders lock is
                                                  // released: one NewOrders batch for new entries and
                                                  // one OrderChanged per modified order.
                                                  if (ordenespasadas.Any())
                                                      NewOrders?.Invoke(ordenespasadas);

                                                  foreach (var order in ordenesModificadas)
                                                      OrderChanged?.Invoke(order);
                                              }
                                              catch (Exception ex)
                                              {
                                                  this.LogError(string.Empty, ex);
                                              }
                                          };

            _connector.OnNewTrades += ProcessTrades;
            _connector.OnChangeBalance += OnChangeBalanceCallBack;
            // Trades from the server pass on only when market data streaming is enabled and
            // someone is subscribed.
            _connector.NewTrades += (trades) =>
            {
                if (this.MarketDataStreamEnabled && this.NewTrades != null)
                    this.NewTrades(trades);
            }; 	
            _connector.BestBidAskUpdates += OnNewBidAsk;
            _connector.MarketDepthsUpdate += OnNewDoM;
            // The listener receives this connector; it starts only after every handler above is
            // attached, so no early callback is lost.
            _connector.StartListening(this);

            // The flag is set regardless of what Client.Connected returned earlier.
            _isConnected = true;

            if (Connected != null)
                Connected.Invoke();
        }

        /// <summary>
        /// Returns null when the position has no security or any of tick size, tick cost, best ask
        /// or best bid is 0, so UpdatePositionPl leaves the old value in place.
        /// </summary>
        private decimal? GetPlValues(OBVENO.DataFeedsCore.Position position)
        {
            if (position.Security == null)
                return null;

            if (position.Security.TickSize == 0 || position.Security.TickCost == 0 || position.Security.BestAskPrice == 0 || position.Security.BestBidPrice == 0)
                return null;

            // Money per price unit for the whole position, as an absolute value: tick cost 12.5,
            // tick size 0.25 and volume 2 give 100.
            var diffPriceSteps = Math.Abs((position.Security.TickCost * position.Volume) / position.Security.TickSize);

            decimal unrealizedPlAbs = 0;

            if (position.Volume == 0)
                unrealizedPlAbs = 0;

            // Longs are valued at the bid: average 4000 and bid 4001 with the 100 above give +100.
            if (position.Volume > 0)
                unrealizedPlAbs = diffPriceSteps * (position.Security.BestBidPrice - position.AveragePrice);

            // Shorts are valued at the ask: average 4000 and ask 4001 with volume -2 give -100.
            if (position.Volume < 0)
                unrealizedPlAbs = diffPriceSteps * (position.AveragePrice - position.Security.BestAskPrice);

            return unrealizedPlAbs;
        }

        /// <summary>
        /// Stores a changed unrealized PnL, raises PositionsChanged, and recomputes OpenPnL of the
        /// owning portfolio as the sum over all its positions, raising PortfoliosChanged only if
        /// that sum moved.
        /// </summary>
        private void UpdatePositionPl(OBVENO.DataFeedsCore.Position position)
        {
            var unrealizedPl = GetPlValues(position);

            if (unrealizedPl == null)
                return;

            if (position.UnrealizedPnL != unrealizedPl.Value)
            {
                position.UnrealizedPnL = unrealizedPl.Value;
                PositionsChanged?.Invoke(new[] { position });

                // Callers such as PortfolioManagment and OnNewBidAsk already hold _positions; C#
                // locks are re-entrant, so taking it again here does not block.
                lock (_positions)
                {
                    lock (_portfolios)
                    {
                        // Matches by reference, so only the position's own portfolio object is
                        // recomputed.
                        foreach (var portfolio in _portfolios.Where(_ => _ == position.Portfolio))
                        {
                            decimal currentPortfolioUpl = 0;

                            foreach (var pos in _positions.Where(_ => _.Portfolio == portfolio))
                                currentPortfolioUpl += pos.UnrealizedPnL;

                            if (portfolio.OpenPnL != currentPortfolioUpl)
                            {
                                portfolio.OpenPnL = currentPortfolioUpl;

                                PortfoliosChanged?.Invoke(new[] { portfolio });
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses trade strings (id, account, instrument, volume, price, side, order id, seconds
        /// since 1970), links each one to its portfolio, security and order, and raises one
        /// NewMyTrades batch for the trades not seen before.
        /// </summary>
        private void ProcessTrades(List<string> datosCallBack)
        {
            var retorno = new List<OBVENO.DataFeedsCore.MyTrade>();

            foreach (var dato in datosCallBack)
            {
                if (string.IsNullOrEmpty(dato))
                    continue;

                // The whole entry is lowercased before splitting, so the trade id and order id
                // used below are lowercase.
                var x = dato.ToLower().Split('|');
                string id_operacion = x[0];
                var cuenta = x[1];
                var insid = x[2].ToUpper();
                var amount = Convert.ToInt32(x[3]);
                var precio = Convert.ToDecimal(x[4]);
                var entra = x[5];
                var idDId = x[6];
                var fecha = new System.DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(Convert.ToInt32(x[7]));

                OBVENO.DataFeedsCore.OrderDirections _dir = OBVENO.DataFeedsCore.OrderDirections.Buy;
                if (entra == "sell")
                    _dir = OBVENO.DataFeedsCore.OrderDirections.Sell;

                OBVENO.DataFeedsCore.Portfolio port;

                lock (_portfolios)
                    port = _portfolios.FirstOrDefault(_ => _.AccountID.ToLower() == cuenta);

                var security = GetSecurity(insid);

                OBVENO.DataFeedsCore.Order order;

                // The order lookup is an exact comparison of Id with the lowercased order id; when
                // nothing matches, Order stays null on the trade.
                lock (_orders)
                    order = _orders.FirstOrDefault(_ => _.Id == idDId);

                var newDatosCallBack = new OBVENO.DataFeedsCore.MyTrade
                {
                    OrderDirection = _dir,
                    Price = precio,
                    Portfolio = port,
                    Security = security,
                    Id = id_operacion,
                    OrderId = idDId,
                    Time = fecha,
                    Volume = amount,
                    Order = order
                };

                // если операция еще не добавлена -> добавляем
                lock (_myTrades)
                {
                    // Trades are deduplicated by Id, so repeated delivery of the same trade string
                    // is ignored.
                    if (_myTrades.FirstOrDefault(_ => _.Id == newDatosCallBack.Id) == null)
                    {
                        _myTrades.Add(newDatosCallBack);
                        retorno.Add(newDatosCallBack);
                    }
                }
            }

            // отправляем операции пачкой
            if (retorno.Any())
                NewMyTrades?.Invoke(retorno);
        }

        /// <summary>
        /// The account is matched case-sensitively here, unlike the order and trade parsers; an
        /// unknown account is ignored, and PortfoliosChanged is raised while _portfolios is still
        /// locked.
        /// </summary>
        private void OnChangeBalanceCallBack(string numPortfolio, double balance)
        {
            lock (_portfolios)
            {
                var item = _portfolios.FirstOrDefault(_ => _.AccountID == numPortfolio);

                if (item != null)
                {
                    item.Balance = (decimal)balance;

                    PortfoliosChanged?.Invoke(new[] { item });
                }
            }
        }

        /// <summary>
        /// Records instrument codes only; the Position objects themselves are created by the
        /// polling thread on its next cycle.
        /// </summary>
        private void OnNewPositionsCallBack(List<string> cambioenPosiciones)
        {
            foreach (var posan in cambioenPosiciones)
            {
                if (string.IsNullOrEmpty(posan)) continue;

                lock (_ordersPortfolios)
                {
                    if (_ordersPortfolios.Contains(posan)) continue;
                    _ordersPortfolios.Add(posan);
                }
            }
        }

        /// <summary>
        /// Adds portfolios for account ids not yet known and announces them in one batch after the
        /// lock is released.
        /// </summary>
        private void OnNewPortfolioCallBack(List<string> portAdd)
        {
            var newitems = new List<OBVENO.DataFeedsCore.Portfolio>();

            lock (_portfolios)
            {
                // Reverses the caller's list in place before iterating, so new accounts are
                // appended in reversed order.
                portAdd.Reverse();
                foreach (var port in portAdd)
                {
                    if (string.IsNullOrEmpty(port)) continue;

                    lock (_portfolios)
                    {
                        // Duplicate accounts, both against existing portfolios and within the same
                        // list, are skipped by this check.
                        if (_portfolios.Any(_ => _.AccountID == port)) continue;

                        var item = new OBVENO.DataFeedsCore.Portfolio { AccountID = port };

                        _portfolios.Add(item);
                        newitems.Add(item);
                    }
                }
            }

            if (newitems.Any())
                this.NewPortfolios?.Invoke(newitems);
        }

        /// <summary>
        /// Stops the server, clears the flag, raises Disconnected, tears down the client and then
        /// cancels the poller; any exception is swallowed, so later steps are skipped silently.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                if (_connector != null)
                    _connector.StopServer();

                _isConnected = false;

                if (Disconnected != null)
                    Disconnected.Invoke();

                _client.TearDown();

                // The poller notices cancellation within about one 100 ms sleep; clearing the
                // field lets the next Connect start a new thread and token.
                _ctsPortfolioMon?.Cancel();
                _portfoliosThread = null;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reverse lookup by reference over _tempOrderDictionary; an order that was never
        /// registered here falls back to its own Id.
        /// </summary>
        string FindKeyFromValue(OBVENO.DataFeedsCore.Order dsol)
        {
            string retorno = null;
            foreach (var item in _tempOrderDictionary)
            {
                if (item.Value != dsol) continue;

                var clave = item.Key;
                retorno = clave;
                break;
            }

            if (retorno == null) return dsol.Id;
            return retorno;
        }

        public void CancelOrder(OBVENO.DataFeedsCore.Order order)
        {
            // Нет подключения к торговому серверу
            if (!_isConnected) return;

            string entrada = FindKeyFromValue(order);
            // Only the order key is filled in; the other arguments are left empty or 0 for a
            // cancel command.
            _client.Command("cancel", string.Empty, string.Empty, string.Empty, 0, string.Empty, 0, 0, string.Empty, string.Empty, entrada, null, string.Empty);
        }

        // Отправка заявок
        public void RegisterOrder(OBVENO.DataFeedsCore.Order order)
        {
            // Maps the order onto the client's text vocabulary, records it under a fresh client
            // key, announces it and then sends a "new" command; any exception is logged and not
            // rethrown.
            try
            {
                // Нет подключения к торговому серверу
                if (!_isConnected) return;

                // A null Portfolio or Security throws here, which the catch below turns into a log
                // entry.
                var account = order.Portfolio.AccountID;
                var instrument = order.Security.Code;

                var direccion = "Buy";
                if (order.Direction == OBVENO.DataFeedsCore.OrderDirections.Sell)
                    direccion = "Sell";

                // Unsupported order types are sent as market orders.
                var tipoPos = "market";
                if (order.Type == OBVENO.DataFeedsCore.OrderTypes.Limit)
                    tipoPos = "limit";
                else if (order.Type == OBVENO.DataFeedsCore.OrderTypes.Stop)
                    tipoPos = NinjaServer.IsNinja8 ? "stopmarket" : "stop";
                else if (order.Type == OBVENO.DataFeedsCore.OrderTypes.StopLimit)
                    tipoPos = "stoplimit";

                var durac = "gtc";
                if (!order.ExpiryDate.HasValue)
                    durac = "day";

                // The key is stored lowercased because the order callbacks compare their fields
                // lowercased; adding a key that already exists throws into the catch below.
                var id = _client.NewOrderId().ToLower();
                _tempOrderDictionary.Add(id, order);

                lock (_orders)
                    _orders.Add(order);

                // The order is listed and announced before the command is sent, so listeners see
                // it even when Command later throws.
                NewOrders?.Invoke(new List<OBVENO.DataFeedsCore.Order> { order });

                // Quantity is converted to Int32 and prices to double; for this command the OCO
                // group and the key travel in the argument slots that CancelOrder uses only for
                // the key.
                _client.Command("new", account,
                    instrument, direccion,
                    Convert.ToInt32(order.QuantityToFill),
                    tipoPos, Convert.ToDouble(order.Price),
                    Convert.ToDouble(order.TriggerPrice), durac,
                    order.OCOGroup,
                    id, string.Empty, string.Empty);
            }
            catch (Exception e)
            {
                this.LogError(string.Empty, e);
            }
        }

        public void RegisterOrders(IEnumerable<OBVENO.DataFeedsCore.Order> orders)
        {
            // Orders are sent one at a time; a failure in one is logged inside RegisterOrder and
            // does not stop the others.
            foreach (var order in orders)
                RegisterOrder(order);
        }

        // Заявка на изменение
        public void ModifyOrder(OBVENO.DataFeedsCore.Order order, OBVENO.DataFeedsCore.Order neworder)
        {
            // Нет подключения к торговому серверу
            if (!_isConnected) return;

            // Modification is a cancel followed by a brand-new registration under a fresh key, not
            // a single atomic command.
            CancelOrder(order);
            RegisterOrder(neworder);
        }

        public  OBVENO.DataFeedsCore.Order TryGetOrder(long extId)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// A null position throws even when disconnected; otherwise a "closeposition" command with
        /// account and security code is sent.
        /// </summary>
        public void ClosePosition(OBVENO.DataFeedsCore.Position position)
        {
            if (position == null)
            {
                throw new ArgumentNullException("Парамер position не может быть null");
            }
            // Нет подключения к торговому серверу
            if (!_isConnected) return;

            // Reading position.Portfolio and position.Security assumes both are set; a null one
            // throws here.
            this.LogInfo("Закрытие позиции. Портфель {0}, инструмент {1}", position.Portfolio.AccountID, position.Security);
            var sId = position.Portfolio.AccountID;
            var sName = position.Security.Code;

            _client.Command("closeposition", sId,
                    sName, string.Empty,
                    0, string.Empty, 0, 0, string.Empty, string.Empty,
                    string.Empty, string.Empty, string.Empty);
        }
        public void ClosePositions(OBVENO.DataFeedsCore.Portfolio portfolio)
        {
            if (portfolio == null)
            {
                throw new ArgumentNullException("Парамер position не может быть null");
            }
            this.LogInfo("Закрытие всех позиций. Портфеля {0}", portfolio.AccountID);
            // The matching positions are copied with ToArray before the loop, and each one goes
            // through ClosePosition, so nothing is sent while disconnected.
            foreach (var position in Positions.Where(_ => _.Portfolio == portfolio).ToArray())
            {
                ClosePosition(position);
            }
        }

        public void SubscribeToMarketData(IEnumerable<OBVENO.DataFeedsCore.Security> securities, OBVENO.DataFeedsCore.SubscriptionType subscriptionTypes)
        {
            throw new NotImplementedException();
        }

        public void AddMsg(string s)
        {
            this.LogInfo(s);
        }
        /// <summary>
        /// Merges the requested flags into the stored ones under the dictionary's SyncRoot; with
        /// flags A already stored and B requested, the result is A|B.
        /// </summary>
        public void SubscribeToMarketData(OBVENO.DataFeedsCore.Security security, OBVENO.DataFeedsCore.SubscriptionType subscriptionTypes)
        {
            try
            {
                lock ((_subscriptions.SyncRoot))
                {
                    if (_subscriptions.TryGetValue(security, out var subscribes))
                    {
                        var newSubscribes = subscribes | subscriptionTypes;
                        if (newSubscribes != subscribes)
                        {
                            subscribes = newSubscribes;
                            _subscriptions[security] = subscribes;
                        }
                    }
                    else
                    {
                        subscribes = subscriptionTypes;
                        _subscriptions.Add(security, subscribes);
                    }

                    // UpdateSubscription runs even when the flags did not change, but it returns
                    // early for a security that is already registered.
                    UpdateSubscription(security, subscribes);
                }
            }
            catch (Exception e)
            {
                this.LogError($"Ошибка подписки на {security.Code} {subscriptionTypes}", e);
            }
        }
        public void UnsubscribeFromMarketData(IEnumerable<OBVENO.DataFeedsCore.Security> securities, OBVENO.DataFeedsCore.SubscriptionType subscriptionTypes)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Clears only the requested flags; the entry stays in _subscriptions even when no flags
        /// remain, and UpdateSubscription runs only when something changed.
        /// </summary>
        public void UnsubscribeFromMarketData(OBVENO.DataFeedsCore.Security security, OBVENO.DataFeedsCore.SubscriptionType subscriptionTypes)
        {
            var change = false;
            if (_subscriptions.TryGetValue(security, out var subscribes))
            {
                var newSubscribe = subscribes & ~subscriptionTypes;
                if (subscribes != newSubscribe)
                {
                    subscribes = newSubscribe;
                    _subscriptions[security] = subscribes;

                    change = true;
                }
            }

            if (change)
            {
                UpdateSubscription(security, subscribes);
            }
        }

        /// <summary>
        /// Adds the code to the polled codes, registers the security once under its hash and adds
        /// it to _securities if missing; none of these steps removes anything, so unsubscribing
        /// never stops polling a code.
        /// </summary>
        private void UpdateSubscription(OBVENO.DataFeedsCore.Security security, OBVENO.DataFeedsCore.SubscriptionType subscribe)
        {
            this.LogInfo("Подписка на тикер {0} {1}", security.Code, subscribe);
            lock (_ordersPortfolios)
            {
                var code = security.Code;
                if (!_ordersPortfolios.Contains(code))
                {
                    _ordersPortfolios.Add(code);
                }
            }

            lock (RegisterSecurities)
            {
                // A failed hash returns 0, so every security whose hash fails shares the key 0 and
                // only the first is registered.
                var transId = GenerateTransId(security);
                if (RegisterSecurities.ContainsKey(transId))
                    return;
                RegisterSecurities.Add(transId, security);
            }

            var newSecurity = false;
            lock (_securities)
            {
                if (!_securities.Contains(security))
                {
                    newSecurity = true;
                    _securities.Add(security);
                }
            }

            // NewSecurities is raised outside the lock and only for a security object that was not
            // already in the list.
            if (newSecurity)
                NewSecurities?.Invoke(new[] {security});
        }

        /// <summary>
        /// Turns a futures symbol ending in a month letter and a year digit into "ROOT MON YY":
        /// "ESZ5" becomes "ES DEC 25".
        /// </summary>
        string ConvertNtDate(string instrument)
        {
            var letters = new Dictionary<char, string>
                              {
                                  {'F', "JAN"},
                                  {'G', "FEB"},
                                  {'H', "MAR"},
                                  {'J', "APR"},
                                  {'K', "MAY"},
                                  {'M', "JUN"},
                                  {'N', "JUL"},
                                  {'Q', "AUG"},
                                  {'U', "SEP"},
                                  {'V', "OCT"},
                                  {'X', "NOV"},
                                  {'Z', "DEC"}
                              };


            // Symbols shorter than two characters make Substring throw; GenerateTransId catches
            // this, SearchSecurities does not.
            var ID = instrument.Substring(0, instrument.Length - 2);

            if (ID == "EAD")
                ID = "E7N";

            // If the second-to-last character is not a month letter, the symbol is returned
            // unchanged and the root swap above is not applied.
            if (!letters.ContainsKey(instrument[instrument.Length - 2])) return instrument;

            var mes = letters[instrument[instrument.Length - 2]];
            // A non-digit last character makes this conversion throw.
            var yearDigit = Convert.ToInt32(instrument[instrument.Length - 1].ToString());

            // Integer addition of the single digit, so the year is always in the range 20 to 29.
            var year = 20 + yearDigit;
            return $"{ID} {mes} {year}";
        }

        /// <param name="security"></param>
        /// <returns></returns>
        private long GenerateTransId(OBVENO.DataFeedsCore.Security security)
        {
            // Futures symbols are normalized with ConvertNtDate before hashing, while other
            // securities hash their Instrument as is; any failure is logged and gives 0.
            try
            {
                var hashCode = GetSecurityId(security.Type == SecType.Future ? ConvertNtDate(security.Instrument) : security.Instrument);
                return hashCode;
            }
            catch (System.Exception ex)
            {
                this.LogError("Unable to generate hashCode for {0}", security);
                this.LogError(ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// The following method returns safe hash code for string.
        /// </summary>
        /// <param name="str">Input string.</param>
        /// <returns>Hash code.</returns>
        private static long GetSecurityId(string str)
        {
            try
            {
                // Empty or null input gives 0; other input is hashed with SHA-256 over its UTF-16
                // bytes, and three 8-byte slices at offsets 0, 8 and 24 are XOR-combined into a
                // long.
                var retVal = 0L;

                if (string.IsNullOrEmpty(str))
                    return retVal;

                var bytes = Encoding.Unicode.GetBytes(str);

                using (var sha256 = new System.Security.Cryptography.SHA256CryptoServiceProvider())
                {
                    var deltaHash = sha256.ComputeHash(bytes);
                    var h1 = BitConverter.ToInt64(deltaHash, 0);
                    var h2 = BitConverter.ToInt64(deltaHash, 8);
                    var h3 = BitConverter.ToInt64(deltaHash, 24);

                    retVal = h1 ^ h2 ^ h3;
                }

                return retVal;
            }
            catch
            {
                // If hashing throws, the result falls back to the string's own GetHashCode,
                // widened to long.
                return str.GetHashCode();
            }
        }

        #endregion

		#region IClient

        readonly bool _isConnecting;
		readonly bool _isDisconnecting;

        /// <summary>
        /// ServerMode and ReconnectOnFirstConnect are not supported; every accessor throws.
        /// </summary>
        public bool ServerMode
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public bool ReconnectOnFirstConnect
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

		/// <summary>
		/// Margin changes are not supported, and both methods throw before any Task is created.
		/// </summary>
		public Task ChangeMarginParametersAsync(OBVENO.DataFeedsCore.Position position, bool? isolated = default, decimal? leverage = default)
			=> throw new NotSupportedException();

        public Task ChangeIsolatedMarginAsync(OBVENO.DataFeedsCore.Position position, decimal value)
			=> throw new NotSupportedException();

        /// <summary>
        /// Liquidation price and margin range are not computed; both methods return null values.
        /// </summary>
        public decimal? CalcLiquidationPrice(OBVENO.DataFeedsCore.Position position, decimal margin)
        {
            return default;
        }

        public (decimal? min, decimal? max) CalcIsolatedMarginChangeRange(OBVENO.DataFeedsCore.Position position)
        {
            return (default, default);
        }

		#endregion

        #region Другое

        /// <summary>
        /// Answers synchronously with a single security and a null error; futures codes are
        /// normalized with ConvertNtDate first, and a missing security is created but not added to
        /// _securities.
        /// </summary>
        public void SearchSecurities(OBVENO.DataFeedsCore.SecurityFilter filter)
        {
            var instrument = filter.Type == SecType.Future ? ConvertNtDate(filter.Code) : filter.Code;

            OBVENO.DataFeedsCore.Security security;
            lock (_securities)
            {
                security = _securities.FirstOrDefault(_ => _.Code == instrument);
                if (security == null)
                {
                    security = new OBVENO.DataFeedsCore.Security
                    {
                        Code = instrument,
                        Instrument = instrument,
                        SecurityId = instrument
                    };
                }
            }

            // Instrument and Exchange are overwritten on what may be a shared instance from
            // _securities, outside the lock, so the stored Instrument goes back to the raw filter
            // code.
            security.Instrument = filter.Code;
            security.Exchange = filter.Exchange;

            SearchSecuritiesResult?.Invoke(filter, null, new[] { security });
        }

        public override string ToString()
        {
            return "NT For OBVENO";
        }

        #endregion

        /// <summary>
        /// Currency conversion, maximum volume and order cost are not supported; all three throw.
        /// </summary>
        public decimal ConvertCurrency(OBVENO.DataFeedsCore.Security security, string currencyFrom, string currencyTo, decimal volume, decimal? limitPrice = default)
        {
            throw new NotSupportedException();
        }

        public decimal? CalcMaxOrderVolume(OBVENO.DataFeedsCore.OrderTypes orderType, OBVENO.DataFeedsCore.Position position, OBVENO.DataFeedsCore.OrderDirections direction, decimal? limitPrice)
        {
            throw new NotSupportedException();
        }

        public decimal? CalcOrderCost(OBVENO.DataFeedsCore.OrderTypes orderType, OBVENO.DataFeedsCore.Position position, OBVENO.DataFeedsCore.OrderDirections direction, decimal? limitPrice, decimal volume, out object detailing, bool giveDetailing = false)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// No per-security trading options are available, so callers get null.
        /// </summary>
        public OBVENO.DataFeedsCore.ISecurityTradingOptions GetSecurityTradingOptions(OBVENO.DataFeedsCore.Security security)
        {
            return null;
        }

        private void OnNewDoM(IEnumerable<OBVENO.DataFeedsCore.MarketDepth> s)
        {
            // Depth snapshots are dropped while streaming is disabled; unlike bid/ask updates,
            // they do no other work here.
            if (!this.MarketDataStreamEnabled) return;
            this.MarketDepthsUpdate?.Invoke(s);
        }

        #region local methods

        /// <summary>
        /// Forwards the quote only when streaming is on, but always recomputes unrealized PnL for
        /// positions whose Security is the same object as the quote's.
        /// </summary>
        private void OnNewBidAsk(OBVENO.DataFeedsCore.MarketDepth s)
        {
            if (this.MarketDataStreamEnabled)
            {
                BestBidAskUpdates?.Invoke(s);
            }

            lock (_positions)
            {
                // Matching by reference relies on positions and quotes sharing the Security
                // instances handed out by GetSecurity.
                foreach (var position in _positions.Where(_ => _.Security == s.Security))
                {
                    UpdatePositionPl(position);
                }
            }
        }

        #endregion
    }
}
