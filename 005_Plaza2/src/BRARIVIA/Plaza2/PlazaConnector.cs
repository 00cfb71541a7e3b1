/*
 * Connects a trading application to a CGate gateway, turning replicated table rows into
 * securities, quotes, trades, order books, orders, positions and portfolios. The static Init
 * unpacks native and managed libraries from embedded resources into a bitness-specific folder and
 * registers that folder for loading. It skips the unpacking when the stored schema date is current
 * and the folder already existed. On the instance side, SetTables builds the table list from the
 * settings, InstallRouter can start a local router process, and every queued Message, whether a
 * table row or an internal control message with a negative SchemeType, is dispatched by OnProcess.
 * Rows for instruments whose definition has not arrived yet are parked in awaitingOrderBooks and
 * replayed once awaitingOrderBooksCheck marks their key Subscribed; searches that find nothing
 * while offline wait in awaitingSecurityFilters.
 */
using OBVENO.DataFeedsCore;

using BRARIVIA.Plaza2.Properties;
using BRARIVIA.Plaza2.Schemas;
using BRARIVIA.Plaza2.Schemas.FORTS;
using BRARIVIA.Plaza2.Schemas.MICEX;

using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;
using Utils.Common.Serialization;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace BRARIVIA.Plaza2
{
    public partial class PlazaConnector : BaseConnector<Message, string, string>
    {
        /// <summary>
        /// Log source name for the static methods, which have no instance to log against.
        /// </summary>
        private static readonly string LoggerSource = Strings.gr(609705299);

        /// <summary>
        /// Compared in Init with the date stored in the revisions file. When the stored date is
        /// earlier, or the library folder was not already there, every native file is rewritten and
        /// this date is stored.
        /// </summary>
        private static readonly DateTime SchemaDate = new(2020, 9, 14);

        /// <summary>
        /// Joins a code and an exchange or board into a security id, for example shortIsin +
        /// separator + FortsExchange for futures, or SecCode + separator + SecBoard for MICEX rows.
        /// </summary>
        private static readonly string SecurityIdSeparator     = Strings.gr(609704622);
        private static readonly string FortsExchange           = Strings.gr(609704626);
        private static readonly string MicexExchange           = Strings.gr(609704614);
        private static readonly string MicexCaExchange         = Strings.gr(609699165);
        private static readonly string McxCcExchange           = Strings.gr(609699136);
        /// <summary>
        /// Compared with the BuySell field of MICEX trades and aggregates. A match gives Buy or
        /// Bid, and any other value gives Sell or Ask.
        /// </summary>
        private static readonly string McxSideBuy              = Strings.gr(609699144);
        /// <summary>
        /// Futures whose short ISIN ends with either of these two suffixes are ignored in
        /// ProcessFutSessContents.
        /// </summary>
        private static readonly string TestSymbol1             = Strings.gr(609704584);
        private static readonly string TestSymbol              = Strings.gr(609704583);
        /// <summary>
        /// MICEX CC codes ending with either of these suffixes are ignored in
        /// ProcessMcxCcSecurities.
        /// </summary>
        private static readonly string FixingByDaySymbol       = Strings.gr(609699199);
        private static readonly string ManualCalculationSymbol = Strings.gr(609699178);

        /// <summary>
        /// Negative SchemeType values tag internal control messages, so OnProcess can dispatch them
        /// in the same switch as real table rows.
        /// </summary>
        private const SchemeType SchemeRequestMessageType       = (SchemeType)(-1);
        private const SchemeType SchemeMessageType              = (SchemeType)(-2);
        private const SchemeType SchemeTypeMessageType          = (SchemeType)(-3);
        private const SchemeType SubscribeMarketDataMessageType = (SchemeType)(-4);
        private const SchemeType SearchSecuritiesMessageType    = (SchemeType)(-5);
        private const SchemeType SecuritySubscribedMessageType  = (SchemeType)(-6);
        private const SchemeType OnlineChangedMessageType       = (SchemeType)(-7);
        private const SchemeType SessionStateMessageType        = (SchemeType)(-8);
        private const SchemeType RouterErrorMessageType         = (SchemeType)(-9);
        private const SchemeType OrderErrorMessageType          = (SchemeType)(-10);

        /// <summary>
        /// CGate listener clients. IsOnline requires all of them to be open, and the connected
        /// state requires all of them to be Active. Enumerable.All returns true for an empty list,
        /// so with no clients both checks pass.
        /// </summary>
        private readonly SyncList<Plaza2Client>                             adaptives                = new();
        /// <summary>
        /// Client code to ISIN id to variation margin. A portfolio's OpenPnL is the sum of its
        /// inner values, and the whole map is cleared when a session turns Active.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, decimal>>    usedMarginPerIsinId      = new();
        /// <summary>
        /// Rows received for a key (ISIN id or security id) whose subscription state is not yet
        /// Subscribed. They are replayed by ProcessPendingMessages and dropped by IgnoreSecurity.
        /// </summary>
        private readonly Dictionary<string, List<Message>>                  awaitingOrderBooks       = new();
        /// <summary>
        /// Subscription state per key: Pending, Subscribed or Ignored. A missing key means the
        /// instrument's definition has not been processed yet, and CheckMessage then treats it like
        /// Pending.
        /// </summary>
        private readonly Dictionary<string, SubscriptionState>              awaitingOrderBooksCheck  = new();
        /// <summary>
        /// Aggregated FORTS book built from the FutAggr5/20/50 tables and keyed by the ISIN id
        /// string.
        /// </summary>
        private readonly DepthAggregator                                    fortsAggr;
        /// <summary>
        /// Aggregated MICEX book shared by the McxAggr and McxCcAggr tables and keyed by security
        /// id.
        /// </summary>
        private readonly PriceDepthAggregator                               mcxAggr;
        /// <summary>
        /// FORTS book rebuilt from order-log rows when UseOrderLog is on.
        /// </summary>
        private readonly MarketDepthCache                                   fortsAggrFromOrderLog;
        /// <summary>
        /// Search filters that found nothing while offline. They are retried one security at a time
        /// in ProcessAwaitingSearch and all together when the connector goes online.
        /// </summary>
        private readonly List<SecurityFilter>                               awaitingSecurityFilters  = new();
        /// <summary>
        /// Gateway session that order registration, modification and cancellation go through. It is
        /// only counted in the connected check when UseTransactions is set.
        /// </summary>
        private          GatewaySession                                     connection;
        private          Process                                            routerProcess;
        /// <summary>
        /// Move mode passed to ReplaceOrder, kept within 0..2 by the FortsMoveMode setter.
        /// </summary>
        private          int                                                fortsMoveMode;
        /// <summary>
        /// While true, the first all-Active state raises OnConnected and a router error aborts the
        /// connection. Both paths reset it to false, so each of them fires at most once per
        /// attempt.
        /// </summary>
        private          bool                                               isConnecting;
        /// <summary>
        /// Set by OnDisconnect. ProcessConnectionState raises OnDisconnected(false) only while this
        /// is set, and then clears it.
        /// </summary>
        private          bool                                               disconnectedFromConnection;

        /// <summary>
        /// Win32 call that adds a folder to the native DLL search path of the process. It returns
        /// false on failure, with the error kept for GetLastError.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "SetDllDirectory", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool SetDllDirectory(string path);

        /// <summary>
        /// Инициализирует CGate .NET.
        /// </summary>
        /// <param name="path">Путь к папке с нативными библиотеками cgate</param>
        /// <exception cref="T:System.ArgumentNullException">Путь не может быть <see langword="null" />.</exception>
        public static void Init(string path)
        {
            // Reject an unusable path before any folder is created or file is touched.
            if (path.IsNullOrEmpty())
                throw new ArgumentNullException(Strings.gr(609705295));

            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            // EnsureDirectory yields the bitness-specific subfolder and a flag. The flag and the
            // stored date together decide at the check below whether files are rewritten.
            var (dllPath, dllExists) = Environment.Is64BitProcess
                ? TradingExtensions.EnsureDirectory(Path.Combine(path, Strings.gr(609705328)))
                : TradingExtensions.EnsureDirectory(Path.Combine(path, Strings.gr(609705338)));

            LoggerHelper.LogInfo(LoggerSource, Strings.gr(609705326), dllPath);

            // A failure here is only logged, and initialization continues.
            if (!SetDllDirectory(dllPath))
                LoggerHelper.LogError(LoggerSource, Strings.gr(609705227), dllPath);

            // Native dependencies are also found through an environment variable of this process,
            // which gets the folder appended.
            SetCustomEnvironmentVariable(dllPath);
            // Managed resolver for the CGate .NET wrapper. Names without the expected fragment
            // return null so other resolvers can answer. Matching names load the bitness-specific
            // wrapper from dllPath, and load errors are logged and turned into null.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                if (!args.Name.Contains(Strings.gr(609702515)))
                    return null;

                var assemblyPath = Path.Combine(dllPath, Environment.Is64BitProcess ? Strings.gr(609702419) : Strings.gr(609702511));

                LoggerHelper.LogInfo(LoggerSource, Strings.gr(609702405), assemblyPath);

                try
                {
                    return Assembly.LoadFile(assemblyPath);
                }
                catch(Exception e)
                {
                    LoggerHelper.LogError(LoggerSource, Strings.gr(609702440), e, true);
                }

                 return null;
            };

            // With no revisions file the date stays MinValue, so the check below fails and the
            // files are written.
            var date          = DateTime.MinValue;
            var revisionsPath = Path.Combine(path, Strings.gr(609705248));

            if (File.Exists(revisionsPath))
                date = File.ReadAllText(revisionsPath).Deserialize<DateTime>(false);

            // For example, a stored date equal to SchemaDate with the folder already present
            // returns here. A stored date one day earlier falls through and rewrites everything.
            if (SchemaDate <= date && dllExists)
                return;

            // A router started from this folder is killed first, because its executable is one of
            // the files rewritten below.
            GetProcess(path)?.Kill();

            // Two file patterns in the root folder (not in dllPath) are cleared before the
            // libraries are rewritten.
            foreach (var file in Directory.GetFiles(path, Strings.gr(609705430)))
                File.Delete(file);

            foreach (var file in Directory.GetFiles(path, Strings.gr(609705410)))
                File.Delete(file);

            // Writes the C++ runtime, CGate native and managed libraries, the replication
            // libraries and the router executable. Each file name and resource pair matches the
            // process bitness.
            if (Environment.Is64BitProcess)
            {
                WriteToFile(dllPath, Strings.gr(609705470), Resources.msvcp140_x64);
                WriteToFile(dllPath, Strings.gr(609705453), Resources.vcruntime140_x64);
                WriteToFile(dllPath, Strings.gr(609705364), Resources.cgate64);
                WriteToFile(dllPath, Strings.gr(609702419), Resources.cgate_net64);
                WriteToFile(dllPath, Strings.gr(609705402), Resources.P2DB64);
                WriteToFile(dllPath, Strings.gr(609705387), Resources.P2ReplClient64);
                WriteToFile(dllPath, Strings.gr(609705040), Resources.P2Sys64);
                WriteToFile(dllPath, Strings.gr(609705030), Resources.P2SysExt64);
                WriteToFile(dllPath, Strings.gr(609705067), Resources.P2Tbl64);
                WriteToFile(dllPath, Strings.gr(609704985), Resources.P2MQRouter64);
            }
            else
            {
                WriteToFile(dllPath, Strings.gr(609705470), Resources.msvcp140_x32);
                WriteToFile(dllPath, Strings.gr(609705453), Resources.vcruntime140_x32);
                WriteToFile(dllPath, Strings.gr(609704960), Resources.cgate);
                WriteToFile(dllPath, Strings.gr(609702511), Resources.cgate_net);
                WriteToFile(dllPath, Strings.gr(609705008), Resources.P2DB);
                WriteToFile(dllPath, Strings.gr(609704995), Resources.P2ReplClient);
                WriteToFile(dllPath, Strings.gr(609705162), Resources.P2Sys);
                WriteToFile(dllPath, Strings.gr(609705210), Resources.P2SysExt);
                WriteToFile(dllPath, Strings.gr(609705193), Resources.P2Tbl);
                WriteToFile(dllPath, Strings.gr(609705113), Resources.P2MQRouter);
            }

            // Written last, so a run that fails partway leaves the old date and the next Init
            // rewrites everything again.
            File.WriteAllText(revisionsPath, SchemaDate.Serialize(false));
        }

        /// <summary>
        /// Добавляет папку с нативными библиотеками к переменной окружения.
        /// </summary>
        /// <param name="path"></param>
        private static void SetCustomEnvironmentVariable(string path)
        {
            // A missing variable counts as empty. The new value is the old one plus separator plus
            // path, so "A" becomes "A" + separator + path, and an empty value gives a leading
            // separator. Each call appends again.
            var currentValue = Environment.GetEnvironmentVariable(Strings.gr(609705090)) ?? string.Empty;
            var newValue     = currentValue + Strings.gr(609703582) + path;

            Environment.SetEnvironmentVariable(Strings.gr(609705090), newValue);
        }

        /// <summary>
        /// Записывает массив байт в файловую систему.
        /// </summary>
        /// <param name="path">Деректория.</param>
        /// <param name="fileName">Имя файла.</param>
        /// <param name="bytes">Содержание файла.</param>
        private static void WriteToFile(string path, string fileName, byte[] bytes)
        {
            // Overwrites any existing file of the same name.
            File.WriteAllBytes(Path.Combine(path, fileName), bytes);
        }

        /// <summary>
        /// Возвращает полный путь к файлу ПШК.
        /// </summary>
        /// <param name="path">Деректория.</param>
        /// <returns>Путь к файлу ПШК.</returns>
        private static string GetRouterPath(string path)
        {
            // Uses the same subfolder names that Init uses for dllPath, so the router executable
            // is the one Init wrote there.
            return Environment.Is64BitProcess
                ? Path.Combine(path, Strings.gr(609705328), Strings.gr(609704985))
                : Path.Combine(path, Strings.gr(609705338), Strings.gr(609705113));
        }

        /// <summary>
        /// Ищет процесс ПШК в памяти.
        /// </summary>
        /// <param name="path">Деректория с ПШК.</param>
        /// <returns>Объект <see cref="Process" />, если процесс ПШК найден, в противном случае, <see langword="null" />.</returns>
        private static Process GetProcess(string path)
        {
            // Gives null when no process with the expected name runs from exactly this path.
            var fileName = GetRouterPath(path);

            // Processes are matched by name and then by full module path, so a router started from
            // another folder is not touched. Reading MainModule of a process can throw for
            // processes without access rights; such a process is skipped.
            return Process.GetProcessesByName(Environment.Is64BitProcess ? Strings.gr(609705134) : Strings.gr(609705145))
                           .FirstOrDefault(process => GetModuleFileName(process) == fileName);
        }

        /// <summary>
        /// Returns the main module path of the process, or null when it cannot be read.
        /// </summary>
        private static string? GetModuleFileName(Process process)
        {
            // A null process yields null through the null-conditional chain. Access denial
            // (Win32Exception) or an exited process (InvalidOperationException) also map to null,
            // so the comparison in GetProcess simply fails for those processes.
            try
            {
                return process?.MainModule?.FileName;
            }
            catch (Win32Exception)
            {
                return null;
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        /// <summary>
        /// Capability flags read by the base connector: no server OCO and no stop orders, while
        /// trading functions and the Russian market are supported.
        /// </summary>
        public override bool IsSupportedServerOCO => false;

        public override bool IsSupportedStopOrders => false;

        public override bool IsSupportedTradingFunctions => true;

        public override bool                IsSupportedRussianMarket  => true;

        public override bool                IsSupportedAmericanFutures  => false;

        public override bool                IsSupportedAmericanStocks => false;

        public string AppName { get; set; }

        public string? Address { get; set; }

        public bool UseLocalProtocol { get; set; }

        /// <summary>
        /// Login and LocalPassword are required by InstallRouter and are written into the router
        /// configuration.
        /// </summary>
        public string? Login { get; set; }

        public string? LocalPassword { get; set; }

        public string? Key { get; set; }

        /// <summary>
        /// When true, deal rows with a non-zero NoSystem flag are dropped in ProcessFortsDeals.
        /// </summary>
        public bool OnlySystemTrades { get; set; }

        /// <summary>
        /// When set, futures use the order-log table instead of deals and aggregates, and futures
        /// subscriptions publish order-log books.
        /// </summary>
        public bool UseOrderLog { get; set; }

        public bool UseTestKey { get; set; }

        /// <summary>
        /// Rebuilt from scratch on each SetTables call.
        /// </summary>
        public List<Scheme> Tables { get; } = [];

        /// <summary>
        /// Chooses the FORTS aggregate table. FutAggrNone disables both FORTS and MICEX aggregates,
        /// and values other than the aggregate types make SetTables throw when the order log is
        /// off.
        /// </summary>
        public SchemeType FutAggrType { get; set; } = SchemeType.FutAggr5;

        /// <summary>
        /// Per-table flag that SetTables copies onto each chosen scheme's SaveRevisions.
        /// </summary>
        public IDictionary<SchemeType, bool> SaveRevisions { get; } = new Dictionary<SchemeType, bool>
                                                                      {
                                                                          [SchemeType.FutSession]      = true,
                                                                          [SchemeType.FutSessContents] = true,
                                                                          [SchemeType.OptSessContents] = true,
                                                                          [SchemeType.FutCommon]       = true,
                                                                          [SchemeType.FutOrders]       = true,
                                                                          [SchemeType.FutTrades]       = true,
                                                                          [SchemeType.FutDeals]        = true,
                                                                          [SchemeType.FutAllTrades]    = true,
                                                                          [SchemeType.FutPortfolios]   = true,
                                                                          [SchemeType.FutPositions]    = true,
                                                                          [SchemeType.FutMargin]       = true,
                                                                          [SchemeType.FutAggrNone]     = true,
                                                                          [SchemeType.FutAggr5]        = true,
                                                                          [SchemeType.FutAggr20]       = true,
                                                                          [SchemeType.FutAggr50]       = true,
                                                                          [SchemeType.FutOrdLog]       = true,
                                                                          [SchemeType.FutOrdBook]      = true,
                                                                          [SchemeType.FutOrdInfo]      = true,
                                                                          [SchemeType.McxSecurities]   = true,
                                                                          [SchemeType.McxCommon]       = true,
                                                                          [SchemeType.McxTrades]       = true,
                                                                          [SchemeType.McxAggr]         = true,
                                                                          [SchemeType.McxCcSecurities] = true,
                                                                          [SchemeType.McxCcCommon]     = true,
                                                                          [SchemeType.McxCcTrades]     = true,
                                                                          [SchemeType.McxCcAggr]       = true
                                                                      };

        /// <summary>
        /// Adds the order book and order info snapshot tables in order-log mode.
        /// </summary>
        public bool UseOrderLogSnapshot    { get; set; } = true;

        /// <summary>
        /// Selects Snapshot or Online mode for the FORTS deals and both MICEX trade streams.
        /// </summary>
        public bool UseTradesSnapshot { get; set; } = true;

        /// <summary>
        /// Adds the MICEX and MICEX CC tables in SetTables.
        /// </summary>
        public bool UseMicex { get; set; } = true;

        /// <summary>
        /// When false, DisposeAdapterAndRouter leaves the router process alone.
        /// </summary>
        public bool UseRouter { get; set; } = true;

        /// <summary>
        /// The first address is written with one prefix, and every further address with another
        /// prefix on its own line; an empty list stops InstallRouter.
        /// </summary>
        public List<string> ServerAddresses { get; set; } = [];

        public int FortsMoveMode
        {
            get => fortsMoveMode;
            set
            {
                // Only 0, 1 or 2 are accepted. For example, 3 throws and leaves the current mode
                // unchanged.
                if (value < 0 || value > 2)
                    throw new ArgumentOutOfRangeException(Strings.gr(609705821), Strings.gr(609705800));

                fortsMoveMode = value;
            }
        }

        /// <summary>
        /// Нужно ли использовать транзакец cgate.
        /// </summary>
        public bool UseTransactions { get; set; }

        /// <summary>
        /// Переключается в <see langword="true" />, если адаптер работает в нормальном режиме, в противном случае, он равен <see langword="false" />.
        /// </summary>
        public bool IsOnline { get; private set; }

        private void SetIsOnline(bool isOnline)
        {
            IsOnline = isOnline;
        }

        /// <summary>
        /// When set, newly defined securities start Pending, so their book and trade rows are
        /// buffered until ProcessSecuritySubscribed marks them Subscribed. OnSubscribeMarketData
        /// also enqueues a SecurityMessage first.
        /// </summary>
        public bool ProcessTradesOnSubscribe { get; set; }

        protected override void OnDisconnect()
        {
            // Set before teardown so that a later inactive state reported to
            // ProcessConnectionState raises OnDisconnected.
            disconnectedFromConnection = true;

            DisposeAdapterAndRouter();
        }

        /// <summary>
        /// Сохраняет ini-файлы на диск.
        /// </summary>
        /// <returns>Полный путь к директории.</returns>
        private string SaveConfiguration()
        {
            // DataPath is resolved to an absolute path, and the directory is created if needed.
            var path = Path.GetFullPath(DataPath);
            LoggerHelper.LogInfo(this, Strings.gr(609705555), path);

            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            File.WriteAllText(Path.Combine(path, Strings.gr(609705540)), Resources.forts_messages);
            // The second ini file is a format template with the data path inserted as its first
            // argument.
            File.WriteAllText(Path.Combine(path, Strings.gr(609705581)), string.Format(Resources.atasplaza, path));

            return path;
        }

        private void SetTables(string path)
        {
            StreamMode streamMode;

            LoggerHelper.LogDebug(this, Strings.gr(609705489));

            // Stream modes are set on shared stream descriptors, so they affect every connector in
            // the process.
            streamMode = UseTradesSnapshot ? StreamMode.Snapshot : StreamMode.Online;

            Schemas.Stream.FortsDeals.Mode = streamMode;
            Schemas.Stream.McxTrade.Mode   = streamMode;
            Schemas.Stream.McxCcTrade.Mode = streamMode;

            // Cleared first so repeated connections do not add tables twice.
            Tables.Clear();

            // Session, futures contents, options contents and common tables are always included,
            // because the security definitions come from them.
            Tables.AddRange([
                                new FortsSessionsTable(),
                                new FortsFutSessContentsTable(),
                                new FortsOptSessContentsTable(),
                                new FortsCommonTable()
                            ]);

            // Account tables (portfolios, positions, margin, orders and own trades) are only
            // needed in transaction mode.
            if (UseTransactions)
            {
                Tables.AddRange([
                                    new FortsPortfoliosTable(),
                                    new FortsPositionsTable(),
                                    new FortsMarginTable(),
                                    new FortsOrdersTable(),
                                    new FortsTradesTable()
                                ]);
            }

            // Without the order log, futures get deals plus at most one aggregate table chosen by
            // FutAggrType.
            if (!UseOrderLog)
            {
                LoggerHelper.LogDebug(this, Strings.gr(609705520));

                Tables.Add(new FortsDeals());

                switch (FutAggrType)
                {
                    case SchemeType.FutAggr5:
                        Tables.Add(new FortsAggr5Table());
                        break;
                    case SchemeType.FutAggr20:
                        Tables.Add(new FortsAggr20Table());
                        break;
                    case SchemeType.FutAggr50:
                        Tables.Add(new FortsAggr50Table());
                        break;
                    case SchemeType.FutAggrNone:
                        break;
                    default:
                        // Any other FutAggrType, for example FutOrdLog, aborts table setup.
                        throw new ArgumentOutOfRangeException(string.Empty, Strings.gr(609705692) + FutAggrType);
                }
            }
            else
            {
                // In order-log mode no deals or aggregate tables are added;
                // ProcessFortsOrdLogRecord feeds fortsAggrFromOrderLog instead.
                LoggerHelper.LogDebug(this, Strings.gr(609705709));

                Tables.Add(new FortsOrdLogTable());

                if (UseOrderLogSnapshot)
                {
                    LoggerHelper.LogDebug(this, Strings.gr(609705611));
                    Tables.AddRange([
                                        new FortsOrdBookTable(),
                                        new FortsOrdInfoTable()
                                    ]);
                }
            }

            if (UseMicex)
            {
                LoggerHelper.LogDebug(this, Strings.gr(609705646));

                Tables.AddRange([
                                    new McxSecuritiesTable(),
                                    new McxCommonTable(),
                                    new McxTradesTable(),
                                    new McxCcSecuritiesTable(),
                                    new McxCcCommonTable(),
                                    new McxCcTradesTable()
                                ]);

                // MICEX aggregates follow FutAggrType even in order-log mode, so FutAggrNone turns
                // them off too.
                if (FutAggrType != SchemeType.FutAggrNone)
                {
                    Tables.AddRange([
                                        new McxAggrTable(),
                                        new McxCcAggrTable()
                                    ]);
                }
            }

            // Writes documentation for the chosen tables into the configuration folder.
            TradingExtensions.ExportSchemaDocs(Tables, path);

            foreach (var scheme in Tables)
                scheme.SaveRevisions = SaveRevisions.TryGetValue(scheme.Type);
        }

        /// <summary>
        /// Устанавливает ПШК.
        /// </summary>
        /// <param name="path">Директория с файлами ПШК.</param>
        private void InstallRouter(string path)
        {
            // A router this instance already tracks is neither re-validated nor restarted.
            if (routerProcess != null)
                return;

            LoggerHelper.LogInfo(this, Strings.gr(609704267));

            // Each validation failure logs, raises an error and returns without starting a router.
            if (string.IsNullOrEmpty(path))
            {
                LoggerHelper.LogError(this, Strings.gr(609704298));
                RaiseError(new Exception(Strings.gr(609704298)));
                return;
            }

            if (string.IsNullOrWhiteSpace(Login) || string.IsNullOrWhiteSpace(LocalPassword))
            {
                LoggerHelper.LogError(this, Strings.gr(609704192));
                RaiseError(new Exception(Strings.gr(609704398)));
                return;
            }

            if(ServerAddresses.Count == 0)
            {
                LoggerHelper.LogError(this, Strings.gr(609704003));
                RaiseError(new Exception(Strings.gr(609703954)));
                return;
            }

            var routerPath = GetRouterPath(path);

            // A router already running from the same folder is adopted. The error is logged, but
            // the reference is kept, so ShutdownRouter will later kill that process.
            routerProcess = GetProcess(path);

            if (routerProcess != null)
            {
                LoggerHelper.LogError(this, Strings.gr(609704069), routerPath);
                return;
            }

            // For addresses a, b and c the text is prefix1+a, newline, prefix2+b, newline,
            // prefix2+c. With one address it ends with a newline followed by an empty join.
            var serverAddresses = Strings.gr(609704797) + ServerAddresses[0] + Environment.NewLine;
            serverAddresses += string.Join(Environment.NewLine, ServerAddresses.Skip(1).Select(s => Strings.gr(609702842) + s));

            File.WriteAllText(Path.Combine(path, Strings.gr(609704780)), Resources.CLIENT_router_trace);
            // The router configuration template takes login, local password and the address block
            // as its three format arguments.
            File.WriteAllText(Path.Combine(path, Strings.gr(609704814)), string.Format(Resources.client_router, Login, LocalPassword, serverAddresses));

            // Working directory is the configuration folder, where both router ini files were just
            // written. The window is hidden.
            routerProcess = new()
                            {
                                StartInfo = new(routerPath, Strings.gr(609704726))
                                            {
                                                WorkingDirectory = path,
                                                CreateNoWindow   = true,
                                                UseShellExecute  = true,
                                                WindowStyle = ProcessWindowStyle.Hidden
                                            }
                            };
            routerProcess.Start();
        }

        /// <summary>
        /// Закрывает ПШК.
        /// </summary>
        private void ShutdownRouter()
        {
            // Nothing to do when no router is tracked.
            if(routerProcess == null)
                return;

            LoggerHelper.LogInfo(this, Strings.gr(609704755));

            // Kill is skipped for a process that has already exited, and the reference is cleared
            // in both cases so InstallRouter can start a new one.
            if(!routerProcess.HasExited)
                routerProcess.Kill();

            routerProcess = null;
        }

        /// <summary>
        /// Закрывает адаптер CGate.NET и ПШК.
        /// </summary>
        private void DisposeAdapterAndRouter()
        {
            // Listeners are stopped before the list is cleared and before CGate itself is closed.
            foreach (var adaptive in adaptives.Cache)
                adaptive.Stop();

            adaptives.Clear();

            // The session is only stopped and dropped in transaction mode.
            if (UseTransactions)
            {
                connection?.Stop();
                connection = null;
            }

            // Closes the CGate library for the whole process after its listeners and session are
            // stopped.
            ru.micexrts.cgate.CGate.Close();

            if (UseRouter)
                ShutdownRouter();
        }

        protected override void OnSearchSecurities(SecurityFilter filter)
        {
            // The search runs later on the processing thread through OnProcess, like table rows.
            Enqueue(new SecurityFilterMessage(filter));
        }

        protected override void OnSearchSecurities(string securityId)
        {
        }

        /// <summary>
        /// Futures subscribe to the order-log book or to the FutAggrType aggregate. Stocks
        /// subscribe to the MICEX aggregator under McxAggr. Other security types enqueue nothing
        /// beyond the optional SecurityMessage.
        /// </summary>
        protected override void OnSubscribeMarketData(Security security, SubscriptionType subscriptionTypes)
        {
            LoggerHelper.LogDebug(this, Strings.gr(609704920), security);

            // Enqueued before the depth request, so the security is marked Subscribed and its
            // buffered rows replayed before the snapshot request is handled.
            if (ProcessTradesOnSubscribe)
                Enqueue(new SecurityMessage(security));

            switch (security.Type)
            {
                case SecType.Fut:
                    if (UseOrderLog)
                    {
                        Enqueue(new SecurityMessage2(SchemeType.FutOrdLog, security));
                        // Order-log mode returns here, so no aggregate subscription is added for
                        // futures.
                        return;
                    }

                    if (FutAggrType != SchemeType.FutAggrNone)
                        Enqueue(new SecurityMessage2(FutAggrType, security));

                    break;
                case SecType.Stock:
                    if (FutAggrType != SchemeType.FutAggrNone)
                        Enqueue(new SecurityMessage2(SchemeType.McxAggr, security));

                    break;
            }
        }

        /// <summary>
        /// Unsubscribing is a no-op; aggregators keep their subscriptions.
        /// </summary>
        protected override void OnUnsubscribeMarketData(Security security, SubscriptionType subscriptionTypes) { }

        protected override void OnProcess(Message message)
        {
            // Dispatches table rows by table type and control messages by the negative type
            // constants. Unknown types throw.
            switch (message.Type)
            {
                case SchemeType.FutSession:
                    ProcessFutSession(message);
                    break;
                case SchemeType.FutSessContents:
                    ProcessFutSessContents(message);
                    break;
                case SchemeType.OptSessContents:
                    ProcessOptSessContents(message);
                    break;
                case SchemeType.FutCommon:
                    ProcessFutCommon(message);
                    break;
                case SchemeType.FutOrders:
                    ProcessFutOrders(message);
                    break;
                case SchemeType.FutTrades:
                    ProcessFutTrades(message);
                    break;
                case SchemeType.FutDeals:
                    ProcessFortsDeals(message, FortsDeals.Pos);
                    break;
                case SchemeType.FutPortfolios:
                    ProcessFutPortfolios(message);
                    break;
                case SchemeType.FutPositions:
                    ProcessFutPositions(message);
                    break;
                case SchemeType.FutMargin:
                    ProcessFutMargin(message);
                    break;
                case SchemeType.FutAggr5:
                case SchemeType.FutAggr20:
                case SchemeType.FutAggr50:
                    ProcessFutAggr(message);
                    break;
                case SchemeType.FutOrdLog:
                    ProcessFortsOrdLogRecord(message);
                    break;
                case SchemeType.McxSecurities:
                    ProcessMcxSecurities(message);
                    break;
                case SchemeType.McxCommon:
                    ProcessMcxCommon(message);
                    break;
                case SchemeType.McxTrades:
                    ProcessMcxTrades(message);
                    break;
                case SchemeType.McxAggr:
                    ProcessMcxAggr(message);
                    break;
                case SchemeType.McxCcSecurities:
                    ProcessMcxCcSecurities(message);
                    break;
                case SchemeType.McxCcCommon:
                    ProcessMcxCcCommon(message);
                    break;
                case SchemeType.McxCcTrades:
                    ProcessMcxCcTrades(message);
                    break;
                case SchemeType.McxCcAggr:
                    ProcessMcxCcAggr(message);
                    break;
                case SubscribeMarketDataMessageType:
                    ProcessSubscribeMarketData((SecurityMessage2)message);
                    break;
                case SchemeRequestMessageType:
                    // A scheme request clears the aggregator's changed-symbol set, a scheme
                    // message removes levels below its sequence, and a scheme-type message flushes
                    // changes. FORTS aggregate types go to fortsAggr and MICEX aggregate types to
                    // mcxAggr.
                    switch (((SchemeRequestMessage)message).GetSchemeType())
                    {
                        case SchemeType.FutAggr5:
                        case SchemeType.FutAggr20:
                        case SchemeType.FutAggr50:
                            fortsAggr.ClearChangedSymbols();
                            break;
                        case SchemeType.McxAggr:
                        case SchemeType.McxCcAggr:
                            mcxAggr.ClearChangedSymbols();
                            break;
                    }

                    break;
                case SchemeMessageType:
                {
                    var state = (SchemeMessage)message;

                    switch (state.GetSchemeType())
                    {
                        case SchemeType.FutAggr5:
                        case SchemeType.FutAggr20:
                        case SchemeType.FutAggr50:
                            fortsAggr.RemoveLevelsBelow(state.GetSequence());
                            break;
                        case SchemeType.McxAggr:
                        case SchemeType.McxCcAggr:
                            mcxAggr.RemoveLevelsBelow(state.GetSequence());
                            break;
                    }

                    break;
                }
                case SchemeTypeMessageType:
                    switch (((SchemeTypeMessage)message).GetSchemeType())
                    {
                        case SchemeType.FutAggr5:
                        case SchemeType.FutAggr20:
                        case SchemeType.FutAggr50:
                            fortsAggr.FlushChanges();
                            break;
                        case SchemeType.McxAggr:
                        case SchemeType.McxCcAggr:
                            mcxAggr.FlushChanges();
                            break;
                    }

                    break;
                case SearchSecuritiesMessageType:
                    ProcessSearchSecurities((SecurityFilterMessage)message);
                    break;
                case SecuritySubscribedMessageType:
                    ProcessSecuritySubscribed((SecurityMessage)message);
                    break;
                case OnlineChangedMessageType:
                    ProcessOnlineChanged((OnlineChangedMessage)message);
                    break;
                case SessionStateMessageType:
                    ProcessConnectionState((SessionStateMessage)message);
                    break;
                case RouterErrorMessageType:
                    ProcessRouterError((ErrorMessage2)message);
                    break;
                case OrderErrorMessageType:
                    ProcessOrderError((TextMessage)message);
                    break;
                // Snapshot rows from these tables are accepted and ignored.
                case SchemeType.FutOrdBook:
                case SchemeType.FutOrdInfo:
                    return;
                // These types are never added by SetTables, so receiving one is treated like an
                // unknown type.
                case SchemeType.FutAllTrades:
                case SchemeType.FutAggrNone:
                default:
                    throw new ArgumentOutOfRangeException(Strings.gr(609704901), message.Type, null);
            }
        }

        private void ProcessSearchSecurities(SecurityFilterMessage message)
        {
            var filter = message.GetFilter();
            // Searches only the securities already known.
            var result = TradingExtensions.FilterSecurities(Securities, filter).CastToArray<Security>();

            if (result.Length == 0)
            {
                // While offline an empty result is held for a later retry; once online it is
                // reported as an error with an empty list.
                if (!IsOnline)
                {
                    awaitingSecurityFilters.Add(filter);
                    return;
                }

                RaiseSearchSecuritiesResult(filter, new Exception(Strings.gr(609704944)), Enumerable.Empty<Security>());
                return;
            }

            RaiseSearchSecuritiesResult(filter, null, result);
        }

        private void ProcessAwaitingSearch(Security security)
        {
            // Tests the one newly defined security against each pending filter.
            var securities = new[] { security };

            foreach (var filter in awaitingSecurityFilters)
            {
                var result = TradingExtensions.FilterSecurities(securities, filter).CastToArray<Security>();

                if (result.Length == 0)
                    continue;

                // Only the first matching filter is answered and removed. Returning straight after
                // Remove also ends the foreach before the changed list is enumerated again; other
                // matching filters stay pending.
                RaiseSearchSecuritiesResult(filter, null, result);

                awaitingSecurityFilters.Remove(filter);

                return;
            }
        }

        private void ProcessSubscribeMarketData(SecurityMessage2 message)
        {
            // FORTS aggregates are keyed by the ISIN id as an invariant string and MICEX
            // aggregates by security id. The order log publishes a book snapshot for the security,
            // and other types throw.
            switch (message.GetSchemeType())
            {
                case SchemeType.FutAggr5:
                case SchemeType.FutAggr20:
                case SchemeType.FutAggr50:
                    fortsAggr.Subscribe(message.GetSecurity().IsinId.ToInvariantString());
                    return;
                case SchemeType.FutOrdLog:
                    fortsAggrFromOrderLog.PublishSnapshot(message.GetSecurity());
                    return;
                case SchemeType.McxAggr:
                case SchemeType.McxCcAggr:
                    mcxAggr.Subscribe(message.GetSecurity().SecurityId);
                    return;
                default:
                    throw new ArgumentOutOfRangeException(Strings.gr(609704862), message.GetSchemeType(), null);
            }
        }

        private void ProcessSecuritySubscribed(SecurityMessage message)
        {
            var security = message.GetSecurity();
            // The key mirrors the one used when buffering rows: for a future with IsinId 12345 it
            // is "12345", for a stock it is the security id.
            var key      = security.Type == SecType.Fut ? security.IsinId.ToString() : security.SecurityId;

            awaitingOrderBooksCheck[key] = SubscriptionState.Subscribed;

            ProcessPendingMessages(key, security.Code);
        }

        private void ProcessPendingMessages(string key, string code)
        {
            // Replays only for keys already Subscribed; a missing or Pending key keeps its rows
            // buffered.
            if (!awaitingOrderBooksCheck.TryGetValue(key, out var state))
                return;

            if (state != SubscriptionState.Subscribed)
                return;

            // TryGetAndRemove takes the list out, so each buffered row is replayed once. During
            // replay CheckMessage now sees Subscribed and passes instead of buffering again.
            var messages = awaitingOrderBooks.TryGetAndRemove(key);

            if (messages == null)
                return;

            LoggerHelper.LogInfo(this, Strings.gr(609704846), messages.Count, code, key);

            foreach (var message in messages)
                OnProcess(message);
        }

        private void ProcessOnlineChanged(OnlineChangedMessage message)
        {
            var isOnline = IsOnline;

            // Online means every listener reports open; with no listeners this is true.
            SetIsOnline(adaptives.Cache.All(adaptive => adaptive.IsOpen()));

            if (isOnline != IsOnline)
                LoggerHelper.LogInfo(this, Strings.gr(609704540), IsOnline ? Strings.gr(609704551) : Strings.gr(609704564));

            // Pending searches are re-queued only on a false-to-true transition, for example
            // offline to online with three waiting filters enqueues three searches and empties the
            // list.
            if (isOnline || !IsOnline)
                return;

            LoggerHelper.LogInfo(this, Strings.gr(609704465), awaitingSecurityFilters.Count);

            foreach (var filter in awaitingSecurityFilters)
                Enqueue(new SecurityFilterMessage(filter));

            awaitingSecurityFilters.Clear();
        }

        private void ProcessConnectionState(SessionStateMessage message)
        {
            var connected = IsConnected;

            // Active requires every listener to be Active and, in transaction mode, the gateway
            // session too.
            var isActive = adaptives.Cache.All(adaptive => adaptive.CurrentState() == ru.micexrts.cgate.State.Active)
                           && (!UseTransactions || connection?.CurrentState() == ru.micexrts.cgate.State.Active);

            if (!isActive)
            {
                // Disconnection is reported only if the connector was connected and OnDisconnect
                // set the flag, and the flag is cleared so it is reported once.
                if (connected && disconnectedFromConnection)
                {
                    disconnectedFromConnection = false;
                    OnDisconnected(false);
                }
            }
            else if (isConnecting)
            {
                isConnecting = false;
                OnConnected();
            }

            // Logs only when the calls above changed IsConnected.
            if (connected != IsConnected)
                LoggerHelper.LogInfo(this, Strings.gr(609704490), IsConnected ? Strings.gr(609704699) : Strings.gr(609704660));
        }

        private void ProcessRouterError(ErrorMessage2 message)
        {
            // Router errors outside a connection attempt are ignored.
            if (!isConnecting)
                return;

            isConnecting = false;

            // Tears down listeners, session and router before raising the error and the
            // disconnected event.
            DisposeAdapterAndRouter();
            RaiseError(message.GetException());
            OnDisconnected(false);
        }

        private void ProcessOrderError(TextMessage message)
        {
            // A message without an exception carries no failure and is ignored.
            if (message.GetException() == null)
                return;

            ProcessOrderError(message.GetOrderId(), message.GetException());
        }

        private void ProcessMarketDepths(string instrument, ICollection<MarketDepth> depths)
        {
            // Each depth gets the resolved security assigned, and the same collection is returned.
            ProcessMarketDepths(instrument, security =>
                                            {
                                                foreach (var md in depths)
                                                    md.Security = security;

                                                return depths;
                                            });
        }

        private void ProcessFutSession(Message message)
        {
            var sessionId    = message.Get<int>(FortsSessionsTable.Id);
            var sessionBegin = message.Get<DateTime>(FortsSessionsTable.Begin);
            var sessionEnd   = message.Get<DateTime>(FortsSessionsTable.End);
            var state        = (SessionState)message.Get<int>(FortsSessionsTable.State);

            LoggerHelper.LogInfo(this, Strings.gr(609704683), sessionId, state, sessionBegin, sessionEnd);

            // An Active session clears margins and resets every position and portfolio. An Ended
            // session marks active orders without expiry as Done; other states only log.
            switch (state)
            {
                case SessionState.Active:
                    usedMarginPerIsinId.Clear();

                    foreach (var position in Positions)
                    {
                        var securityId = position.Security.Type == SecType.Fut
                                             ? position.Security.IsinId.ToInvariantString()
                                             : position.Security.SecurityId;

                        // Passes 0 in the first Update slot, the slot ProcessFutPositions fills
                        // from the Pos field, and null for the rest.
                        ProcessPosition(position.AccountID, securityId, default(Message), (newMessage, isUpdated, securityPosition) =>
                                                                                          {
                                                                                              var updated = securityPosition.Update(0, null, null, null, null, null, null);

                                                                                              return updated;
                                                                                          });
                    }

                    foreach (var portfolio in Portfolios)
                    {
                        // Zeroes both PnL values at the start of an active session.
                        ProcessPortfolio(portfolio.AccountID, default(Message), (newMessage, p) =>
                                                                                {
                                                                                    p.OpenPnL   = 0;
                                                                                    p.ClosedPnL = 0;
                                                                                }, false);
                    }

                    break;
                case SessionState.Ended:
                    foreach (var order in Orders.Where(o => o.State == OrderStates.Active && !o.ExpiryDate.HasValue))
                        ProcessOrder(order.ExtId, default(Message), (newMessage, o) => o.State = OrderStates.Done);

                    break;
            }
        }

        private void ProcessFutSessContents(Message message)
        {
            // A row counts as a future when IsPercent is zero; non-futures, multi-leg rows and
            // test symbols are marked Ignored so their rows are dropped.
            var isFuture      = message.Get<byte>(FortsFutSessContentsTable.IsPercent) == 0;
            var isMultileg    = message.Get<int>(FortsFutSessContentsTable.Multileg) != 0;
            var shortIsin     = message.Get<string>(FortsFutSessContentsTable.ShortIsin);
            var isinId        = message.Get<string>(FortsFutSessContentsTable.IsinId);

            if (!isFuture || isMultileg || shortIsin.EndsWithInvariant(TestSymbol1) || shortIsin.EndsWithInvariant(TestSymbol))
            {
                IgnoreSecurity(isinId);
                return;
            }

            var exchange   = FortsExchange;
            // For example a short ISIN Si plus separator plus the FORTS exchange name.
            var securityId = $"{shortIsin}{SecurityIdSeparator}{exchange}";

            ProcessSecurity(isinId, securityId, message, (newMessage, isUpdated, security) =>
                                                         {
                                                             // Static fields are filled only when the security is
                                                             // first created. Tick cost and price limits are
                                                             // refreshed on every row.
                                                             if (isUpdated)
                                                             {
                                                                 security.IsinId     = isinId.ToInt64Invariant(NumberStyles.Integer).GetValueOrDefault();
                                                                 security.SecurityId = securityId;
                                                                 security.Code       = shortIsin;
                                                                 security.Exchange   = exchange;
                                                                 security.Instrument = message.Get<string>(FortsFutSessContentsTable.Isin);
                                                                 security.Type       = SecType.Fut;
                                                                 security.TickSize   = message.Get<decimal>(FortsFutSessContentsTable.MinStep);
                                                                 security.Expiration = message.Get<DateTime>(FortsFutSessContentsTable.LastTradeDate);

                                                                 // State is set before replay: with
                                                                 // ProcessTradesOnSubscribe off it is Subscribed and
                                                                 // buffered rows replay now, otherwise they wait for
                                                                 // subscription.
                                                                 InitSubscriptionState(isinId);
                                                                 ProcessPendingMessages(isinId, shortIsin);
                                                                 ProcessAwaitingSearch(security);
                                                             }

                                                             security.TickCost = message.Get<decimal>(FortsFutSessContentsTable.StepPrice);

                                                             var settlementPrice    = message.Get<decimal>(FortsFutSessContentsTable.SettlementPrice);
                                                             // Settlement price 100 with LimitUp 5 and LimitDown
                                                             // 3 gives a maximum of 105 and a minimum of 97.
                                                             var maxAdmissiblePrice = settlementPrice + message.Get<decimal>(FortsFutSessContentsTable.LimitUp);
                                                             var minAdmissiblePrice = settlementPrice - message.Get<decimal>(FortsFutSessContentsTable.LimitDown);

                                                             // Unchanged limits return without raising a change
                                                             // event.
                                                             if (security.MaxPrice == maxAdmissiblePrice && security.MinPrice == minAdmissiblePrice)
                                                                 return;

                                                             security.MaxPrice = maxAdmissiblePrice;
                                                             security.MinPrice = minAdmissiblePrice;

                                                             // The change event is raised only for an existing
                                                             // security whose limits moved.
                                                             if (!isUpdated)
                                                                 RaiseSecurityChanged(security);
                                                         });
        }

        private void ProcessOptSessContents(Message message)
        {
            var isinId = message.Get<string>(FortsOptSessContentsTable.IsinId);

            // Every option is ignored, and any rows buffered for it are dropped.
            IgnoreSecurity(isinId);
        }

        private void ProcessFutCommon(Message message)
        {
            var isinId     = message.Get<string>(FortsCommonTable.IsinId);

            // Best bid and ask rows for unknown or Pending keys are dropped rather than buffered.
            if (!CheckMessage(message, isinId, false))
                return;

            // Uses the current clock converted to Moscow time, not a time from the row.
            var replTime = GetMoscowTime();

            ProcessBestBidAsk(isinId, replTime, MarketDataType.Bid, message.Get<decimal>(FortsCommonTable.Buy), message.Get<decimal>(FortsCommonTable.BuyCount), string.Empty);
            ProcessBestBidAsk(isinId, replTime, MarketDataType.Ask, message.Get<decimal>(FortsCommonTable.Sell), message.Get<decimal>(FortsCommonTable.SellCount), string.Empty);
        }

        private void ProcessFutOrders(Message message)
        {
            var isinId     = message.Get<string>(FortsOrdersTable.IsinId);
            var clientCode = message.Get<string>(FortsOrdersTable.ClientCode);
            var extId      = message.Get<long>(FortsOrdersTable.ExtId);

            // Direction, price, expiry and comment are set only when the order is first created;
            // id, time and state follow every row.
            ProcessOrder(clientCode, isinId, extId, message, (newMessage, isUpdated, order) =>
                                                             {
                                                                 if (isUpdated)
                                                                 {
                                                                     // A Direction of 1 is Buy, and any other value is
                                                                     // Sell.
                                                                     order.Direction  = message.Get<int>(FortsOrdersTable.Direction) == 1 ? OrderDirections.Buy : OrderDirections.Sell;
                                                                     order.Type       = OrderTypes.Limit;
                                                                     order.Price      = message.Get<decimal>(FortsOrdersTable.Price);
                                                                     order.ExpiryDate = TradingExtensions.GetNearExpiry(message, FortsOrdersTable.ExpiryDate);
                                                                     order.Comment    = message.Get<string>(FortsOrdersTable.Comment);
                                                                 }

                                                                 order.Id   = message.Get<long>(FortsOrdersTable.OrderId).ToInvariantString();
                                                                 order.Time = message.Get<DateTime>(FortsOrdersTable.Time);

                                                                 // Action 0 sets Done with Unfilled from Volume,
                                                                 // action 1 sets Active with Unfilled and
                                                                 // QuantityToFill from Volume, and action 2 takes
                                                                 // Unfilled from Balance. Other action values leave
                                                                 // state and quantities as they were.
                                                                 switch (message.Get<byte>(FortsOrdersTable.Action))
                                                                 {
                                                                     case 0:
                                                                         order.State    = OrderStates.Done;
                                                                         order.Unfilled = message.Get<decimal>(FortsOrdersTable.Volume);

                                                                         break;
                                                                     case 1:
                                                                         order.State            = OrderStates.Active;
                                                                         order.Unfilled         = order.QuantityToFill = message.Get<decimal>(FortsOrdersTable.Volume);
                                                                         break;
                                                                     case 2:
                                                                         order.Unfilled = message.Get<decimal>(FortsOrdersTable.Balance);

                                                                         // For a 10-lot order, Balance 4 leaves it Active
                                                                         // with 4 unfilled, and Balance 0 marks it Done.
                                                                         if (order.Unfilled == 0)
                                                                             order.State = OrderStates.Done;

                                                                         break;
                                                                 }
                                                             });
        }

        private void ProcessFortsDeals(Message message, Field openInterestField)
        {
            if (message.Get<byte>(BaseTradesTable.NoSystem) != 0 && OnlySystemTrades)
                return;

            var isinId = message.Get<string>(BaseTradesTable.IsinId);

            // Deals for unknown or Pending instruments are buffered and replayed after
            // subscription.
            if (!CheckMessage(message, isinId, true))
                return;

            var tradeId      = message.Get<long>(BaseTradesTable.Id);
            var tradeTime    = message.Get<DateTime>(BaseTradesTable.Time);
            // The later order id is taken as the aggressor: IdSell 500 against IdBuy 400 gives
            // Sell, and equal ids give Buy.
            var direction    = message.Get<long>(BaseTradesTable.IdSell) > message.Get<long>(BaseTradesTable.IdBuy) ? TradeDirection.Sell : TradeDirection.Buy;
            var price        = message.Get<decimal>(BaseTradesTable.Price);
            var volume       = message.Get<decimal>(BaseTradesTable.Volume);
            // The field is chosen by the caller; OnProcess passes FortsDeals.Pos.
            var openInterest = message.Get<decimal>(openInterestField);

            ProcessTick(isinId, tradeId, tradeTime, direction, price, volume, string.Empty, openInterest);
        }

        private void ProcessFutTrades(Message message)
        {
            // The sell-side external id is preferred and the buy side used when it is zero; a row
            // with both zero is not matched to an own order.
            var extId = message.Get<int>(FortsTradesTable.ExtIdSell);

            if (extId == 0)
                extId = message.Get<int>(FortsTradesTable.ExtIdBuy);

            if (extId == 0)
                return;

            var tradeId = message.Get<long>(BaseTradesTable.Id).ToInvariantString();

            ProcessMyTrade(extId, tradeId, message, (newMessage, t) =>
                                                    {
                                                        t.Time   = message.Get<DateTime>(BaseTradesTable.Time);
                                                        t.Price  = message.Get<decimal>(BaseTradesTable.Price);
                                                        t.Volume = message.Get<decimal>(BaseTradesTable.Volume);
                                                    });
        }

        private void ProcessFutPortfolios(Message message)
        {
            var clientCode = message.Get<string>(FortsPortfoliosTable.ClientCode);

            ProcessPortfolio(clientCode, clientCode, message, (newMessage, p) =>
                                                              {
                                                                  p.Currency   = Currencies.Rubles;
                                                                  // Open PnL is the sum of the stored margins for this
                                                                  // client, 0 when none arrived yet; GetOrAdd creates
                                                                  // the empty map.
                                                                  p.OpenPnL    = usedMarginPerIsinId.GetOrAdd(clientCode, _ => new Dictionary<string, decimal>()).Sum(dk => dk.Value);
                                                                  p.ClosedPnL  = message.Get<decimal>(FortsPortfoliosTable.PnL);
                                                                  p.Balance = message.Get<decimal>(FortsPortfoliosTable.CurrentValue);
                                                              });
        }

        private void ProcessFutPositions(Message message)
        {
            var clientCode = message.Get<string>(FortsPositionsTable.ClientCode);
            var isinId     = message.Get<string>(FortsPositionsTable.Isin);

            // Positions are keyed by client code and the value of the Isin field.
            ProcessPosition(clientCode, isinId, message, (newMessage, isUpdated, position) =>
                                                         {
                                                             var volume    = message.Get<decimal>(FortsPositionsTable.OpenQty);
                                                             var valueFrom = message.Get<decimal>(FortsPositionsTable.Pos);

                                                             // Pos goes into the first Update slot and OpenQty
                                                             // into the sixth.
                                                             var updated = position.Update(valueFrom, null, null, null, null, volume, null);

                                                             return updated;
                                                         });
        }

        private void ProcessFutMargin(Message message)
        {
            var isinId     = message.Get<string>(FortsMarginTable.IsinId);
            var clientCode = message.Get<string>(FortsMarginTable.ClientCode);
            var vm         = message.Get<decimal>(FortsMarginTable.Vm);
            var dictionary = usedMarginPerIsinId.GetOrAdd(clientCode, _ => new Dictionary<string, decimal>());

            // Each row replaces the margin for its ISIN. Margins 100 and -30 give OpenPnL 70, and
            // a new row setting the first to 50 gives 20.
            dictionary[isinId] = vm;

            ProcessPortfolio(clientCode, message, (newMessage, p) =>
                                                  {
                                                      p.OpenPnL = dictionary.Sum(kvp => kvp.Value);
                                                  }, false);
        }

        private void ProcessFutAggr(Message message)
        {
            var isinId     = message.Get<string>(FortsAggrTable.IsinId);

            // Aggregate rows for unknown or Pending instruments are buffered for replay.
            if (!CheckMessage(message, isinId, true))
                return;

            var replId     = message.Get<long>(Scheme.ReplId);
            var replAct    = message.Get<long>(Scheme.ReplAct);
            var replRev    = message.Get<long>(Scheme.ReplRev);
            var replTime   = message.Get<DateTime>(FortsAggrTable.Time);
            var price      = message.Get<decimal>(FortsAggrTable.Price);
            var quantity   = message.Get<decimal>(FortsAggrTable.Volume);
            // A Direction of 1 is Bid, and any other value is Ask; the row time is used here,
            // while MICEX aggregates use the local Moscow clock.
            var type       = message.Get<byte>(FortsAggrTable.Direction) == 1 ? MarketDataType.Bid : MarketDataType.Ask;

            fortsAggr.ApplyUpdate(isinId, replId, replAct, replRev, replTime, price, quantity, type);
        }

        private void ProcessFortsOrdLogRecord(Message message)
        {
            // Order-log rows are dropped unless order-log mode is on.
            if (!UseOrderLog)
                return;

            var isinId = message.Get<string>(FortsBaseOrdTable.IsinId);

            if (CheckMessage(message, isinId, true))
                ProcessSecurity(isinId, security => fortsAggrFromOrderLog.ProcessOrderUpdate(security, message));
        }

        private DateTime GetMoscowTime()
        {
            return DateTime.UtcNow.ToMoscowTimeFromUtc();
        }

        private void ProcessMcxSecurities(Message message)
        {
            // Code and board are trimmed so this key matches the keys built from the other MICEX
            // tables, which trim the same way.
            var code       = message.Get<string>(McxSecuritiesTable.SecCode).Trim();
            var board      = message.Get<string>(McxSecuritiesTable.SecBoard).Trim();
            var securityId = $"{code}{SecurityIdSeparator}{board}";

            // Only the two accepted boards become securities; any other board is ignored.
            if (board.CompareInvariant(MicexExchange) || board.CompareInvariant(MicexCaExchange))
            {
                ProcessSecurity(securityId, securityId, message, (newMessage, isUpdated, security) =>
                                                                 {
                                                                     // Definition fields are set once, when the security
                                                                     // is created; later rows for it change nothing.
                                                                     if (!isUpdated)
                                                                         return;

                                                                     security.SecurityId = securityId;
                                                                     security.Code       = code;
                                                                     security.Exchange   = board;
                                                                     security.Instrument = message.Get<string>(McxSecuritiesTable.SecName).Trim();
                                                                     security.Type       = SecType.Stock;
                                                                     security.TickSize   = message.Get<decimal>(McxSecuritiesTable.MinStep);
                                                                     // Tick cost is taken equal to the tick size for
                                                                     // stocks.
                                                                     security.TickCost   = security.TickSize;

                                                                     LoggerHelper.LogInfo(this, Strings.gr(609702828) + securityId + Strings.gr(609702480) + security.Instrument + Strings.gr(609702477) + security.TickSize + Strings.gr(609703708));

                                                                     InitSubscriptionState(securityId);
                                                                     ProcessPendingMessages(securityId, code);
                                                                     ProcessAwaitingSearch(security);
                                                                 });
                return;
            }

            IgnoreSecurity(securityId);
        }

        private void ProcessMcxCommon(Message message)
        {
            var secCode  = message.Get<string>(McxCommonTable.SecCode).Trim();
            var secBoard = message.Get<string>(McxCommonTable.SecBoard).Trim();
            var secId    = $"{secCode}{SecurityIdSeparator}{secBoard}";

            if (!CheckMessage(message, secId, false))
                return;

            var replTime  = GetMoscowTime();

            ProcessBestBidAsk(secId, replTime, MarketDataType.Bid, message.Get<decimal>(McxCommonTable.Bid), message.Get<int>(McxCommonTable.BidDepth), string.Empty);
            ProcessBestBidAsk(secId, replTime, MarketDataType.Ask, message.Get<decimal>(McxCommonTable.Offer), message.Get<int>(McxCommonTable.OfferDepth), string.Empty);
        }

        private void ProcessMcxTrades(Message message)
        {
            var secCode  = message.Get<string>(McxTradesTable.SecCode).Trim();
            var secBoard = message.Get<string>(McxTradesTable.SecBoard).Trim();
            var secId    = $"{secCode}{SecurityIdSeparator}{secBoard}";

            if (!CheckMessage(message, secId, true))
                return;

            var tradeNo    = message.Get<long>(McxTradesTable.TradeNo);
            // Microseconds are divided by 1000 to get milliseconds, so 1500 adds 1.5 ms.
            var tradeTime  = message.Get<DateTime>(McxTradesTable.TradeTime).AddMilliseconds(message.Get<int>(McxTradesTable.Microseconds) / 1000.0);
            var direction  = message.Get<string>(McxTradesTable.BuySell).CompareInvariant(McxSideBuy) ? TradeDirection.Buy : TradeDirection.Sell;
            var price      = message.Get<decimal>(McxTradesTable.Price);
            var quantity   = message.Get<decimal>(McxTradesTable.Quantity);

            // Stock trades carry no open interest, so 0 is passed.
            ProcessTick(secId, tradeNo, tradeTime, direction, price, quantity, string.Empty, 0);
        }

        private void ProcessMcxAggr(Message message)
        {
            var secCode  = message.Get<string>(McxAggrTable.SecCode).Trim();
            var secBoard = message.Get<string>(McxAggrTable.SecBoard).Trim();
            var secId    = $"{secCode}{SecurityIdSeparator}{secBoard}";

            if (!CheckMessage(message, secId, true))
                return;

            var replId     = message.Get<long>(Scheme.ReplId);
            var replAct    = message.Get<long>(Scheme.ReplAct);
            var replRev    = message.Get<long>(Scheme.ReplRev);
            var replTime   = GetMoscowTime();
            var price      = message.Get<decimal>(McxAggrTable.Price);
            var quantity   = message.Get<decimal>(McxAggrTable.Quantity);
            var direction  = message.Get<string>(McxAggrTable.BuySell).CompareInvariant(McxSideBuy) ? MarketDataType.Bid : MarketDataType.Ask;

            mcxAggr.ApplyUpdate(secId, replId, replAct, replRev, replTime, price, quantity, direction);
        }

        private void ProcessMcxCcSecurities(Message message)
        {
            var code       = message.Get<string>(McxCcSecuritiesTable.SecCode).Trim();
            var board      = message.Get<string>(McxCcSecuritiesTable.SecBoard).Trim();
            var securityId = $"{code}{SecurityIdSeparator}{board}";

            // Anything not on the CC board, or with a fixing or manual-calculation suffix, is
            // ignored.
            if (!board.CompareInvariant(McxCcExchange) || code.EndsWithInvariant(FixingByDaySymbol) || code.EndsWithInvariant(ManualCalculationSymbol))
            {
                IgnoreSecurity(securityId);
                return;
            }

            ProcessSecurity(securityId, securityId, message, (newMessage, isUpdated, security) =>
                                                             {
                                                                 // As with the main MICEX table, only the first row
                                                                 // of a security fills its fields.
                                                                 if (!isUpdated)
                                                                     return;

                                                                 security.SecurityId = securityId;
                                                                 security.Code       = code;
                                                                 security.Exchange   = board;
                                                                 security.Instrument = message.Get<string>(McxCcSecuritiesTable.SecName).Trim();
                                                                 security.Type       = SecType.Stock;
                                                                 security.TickSize   = message.Get<decimal>(McxCcSecuritiesTable.MinStep);
                                                                 security.TickCost   = security.TickSize;

                                                                 InitSubscriptionState(securityId);
                                                                 ProcessPendingMessages(securityId, code);
                                                                 ProcessAwaitingSearch(security);
                                                             });
        }

        private void ProcessMcxCcCommon(Message message)
        {
            var secCode  = message.Get<string>(McxCcCommonTable.SecCode).Trim();
            var secBoard = message.Get<string>(McxCcCommonTable.SecBoard).Trim();
            var secId    = $"{secCode}{SecurityIdSeparator}{secBoard}";

            if (!CheckMessage(message, secId, false))
                return;

            var replTime = GetMoscowTime();

            ProcessBestBidAsk(secId, replTime, MarketDataType.Bid, message.Get<decimal>(McxCcCommonTable.Bid), message.Get<int>(McxCcCommonTable.BidDepth), string.Empty);
            ProcessBestBidAsk(secId, replTime, MarketDataType.Ask, message.Get<decimal>(McxCcCommonTable.Offer), message.Get<int>(McxCcCommonTable.OfferDepth), string.Empty);
        }

        private void ProcessMcxCcTrades(Message message)
        {
            var secCode  = message.Get<string>(McxCcTradesTable.SecCode).Trim();
            var secBoard = message.Get<string>(McxCcTradesTable.SecBoard).Trim();
            var secId    = $"{secCode}{SecurityIdSeparator}{secBoard}";

            if (!CheckMessage(message, secId, true))
                return;

            var tradeNo    = message.Get<long>(McxCcTradesTable.TradeNo);
            // Same microsecond-to-millisecond conversion as ProcessMcxTrades.
            var tradeTime  = message.Get<DateTime>(McxCcTradesTable.TradeTime).AddMilliseconds(message.Get<int>(McxCcTradesTable.Microseconds) / 1000.0);
            var direction  = message.Get<string>(McxCcTradesTable.BuySell).CompareInvariant(McxSideBuy) ? TradeDirection.Buy : TradeDirection.Sell;
            var price      = message.Get<decimal>(McxCcTradesTable.Price);
            var quantity   = message.Get<decimal>(McxCcTradesTable.Quantity);

            ProcessTick(secId, tradeNo, tradeTime, direction, price, quantity, string.Empty, 0);
        }

        private void ProcessMcxCcAggr(Message message)
        {
            var secCode  = message.Get<string>(McxCcAggrTable.SecCode).Trim();
            var secBoard = message.Get<string>(McxCcAggrTable.SecBoard).Trim();
            var secId    = $"{secCode}{SecurityIdSeparator}{secBoard}";

            if (!CheckMessage(message, secId, true))
                return;

            var replId     = message.Get<long>(Scheme.ReplId);
            var replAct    = message.Get<long>(Scheme.ReplAct);
            var replRev    = message.Get<long>(Scheme.ReplRev);
            var replTime   = GetMoscowTime();
            var price      = message.Get<decimal>(McxCcAggrTable.Price);
            var quantity   = message.Get<decimal>(McxCcAggrTable.Quantity);
            var direction  = message.Get<string>(McxCcAggrTable.BuySell).CompareInvariant(McxSideBuy) ? MarketDataType.Bid : MarketDataType.Ask;

            mcxAggr.ApplyUpdate(secId, replId, replAct, replRev, replTime, price, quantity, direction);
        }

        private void InitSubscriptionState(string key)
        {
            // Pending keeps rows buffered until ProcessSecuritySubscribed; Subscribed lets them
            // through at once.
            var state = ProcessTradesOnSubscribe ? SubscriptionState.Pending : SubscriptionState.Subscribed;

            SetSubscriptionState(key, state);
        }

        private void IgnoreSecurity(string key)
        {
            // Ignored keys never buffer again, and rows already buffered are discarded.
            SetSubscriptionState(key, SubscriptionState.Ignored);
            awaitingOrderBooks.Remove(key);
        }

        private void SetSubscriptionState(string key, SubscriptionState state)
        {
            awaitingOrderBooksCheck[key] = state;
        }

        private bool CheckMessage(Message message, string key, bool storeMessage)
        {
            // Subscribed passes the row through. Ignored never stores it. Pending or an unknown
            // key stores it only when storeMessage is true, and the row is still rejected.
            if (awaitingOrderBooksCheck.TryGetValue(key, out var status))
            {
                if (status == SubscriptionState.Subscribed)
                    return true;

                if (status == SubscriptionState.Ignored)
                    storeMessage = false;
            }

            if (storeMessage)
                awaitingOrderBooks.GetOrAdd(key, _ => new List<Message>()).Add(message);

            return false;
        }

        protected override void OnRegisterOrder(Order order)
        {
            // Orders go straight to the gateway session; any failure comes back later as an order
            // error message.
            connection.SendOrder(order);
        }

        protected override void OnModifyOrder(Order order, Order neworder)
        {
            // The current FortsMoveMode is passed through with both the old and the new order.
            connection.ReplaceOrder(order, neworder, FortsMoveMode);
        }

        protected override void OnCancelOrder(Order order, long extId)
        {
            // Cancels through the gateway session; only the order is passed.
            connection.CancelOrder(order);
        }

        private void ProcessMarketDepths(Security security, ICollection<MarketDepth> depths)
        {
            // The given collection is passed on unchanged for the resolved security.
            ProcessMarketDepths(security, _ => depths);
        }
    }
}
