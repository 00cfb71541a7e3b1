using System.Runtime.CompilerServices;

using OBVENO.DataFeedsCore;
using OBVENO.Indicators;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using BRARIVIA.Bitget.Common;
using BRARIVIA.Bitget.RestMessages;
using BRARIVIA.Bitget.WsMessages;

using Utils.Common;
using Utils.Common.Logging;
using Utils.Common.Memory;
using Utils.Common.Network;
using Utils.Common.Sockets;

using WebSocketCloseStatus = System.Net.WebSockets.WebSocketCloseStatus;
using WebSocketState = System.Net.WebSockets.WebSocketState;

namespace BRARIVIA.Bitget {
    public partial class BitgetConnector : AsyncConnector<string, string> {
        #region Service methods
#if BITGET_ALTERNATE_START // one form built: the main file's UpdatePositions (called by the session's steps) and OnConnect
        // (the base names the connection's start OnConnect); this form's steps call members under names no file holds
        /// <summary>
        /// Declared async void, so the caller cannot await this method, and any exception after the
        /// first await is not returned to the caller.
        /// </summary>
        protected override async void UpdatePositions() {
            await this.SwitchToConnectorThreadAsync();
            string accountid = ((AsyncConnector<string, string>)(object)this).ApiSettings.AccountId;
            ((AsyncConnector<string, string>)(object)this).Portfolios.ForEach(delegate (Portfolio pf)
            {
                // Both totals keep only positions whose portfolio AccountID equals the account ID
                // of the portfolio being set. With no matching positions, Sum returns 0.
                pf.OpenPnL = ((IEnumerable<Position>)((BaseConnector<AsyncConnectorMessage, string, string, ISecurityPositionManager>)this).Positions).Where((Position p) => p.Portfolio.AccountID == pf.AccountID).Sum((Position p) => p.UnrealizedPnL);
                pf.ClosedPnL = ((IEnumerable<Position>)((BaseConnector<AsyncConnectorMessage, string, string, ISecurityPositionManager>)this).Positions).Where((Position p) => p.Portfolio.AccountID == pf.AccountID).Sum((Position p) => p.RealizedPnL);
            });
        }

        /// <summary>
        /// The per-connection state is reset before the try block. Clearing fr matters because the
        /// login check below treats a non-null fr as a failure.
        /// </summary>
        protected override async void Start() {
            this.hy(this.ApiSettings);
            this.fr = null;
            this._disconnectToken = new CancellationTokenSource();
            this.fq = BitgetConnectionStatus.Disconnected;
            this.ft = new HashSet<string>();
            this.jx();
            this.fu = new CancellationTokenSource();
            this.fs = new CancellationTokenSource();

            try {
                await this.SwitchToConnectorThreadAsync();

                // Blocks a second connection attempt while the socket is open or opening.
                if (this.go.IsConnected || this.go.IsConnecting)
                    throw new InvalidOperationException("Connector already Connected");

                await this.hw();
                await this.gk.WaitAsync();
                // gk is awaited before the websocket call here, and again before each send in
                // LinkSecurity.
                await this.hz(this.ApiSettings.BaseWebsocketAddress, true);

                // Login, account loading and instrument subscription run only when a key is set.
                // Without a key the connector still reaches Working with only the websocket open.
                if (this.ApiSettings.Key != "" && this.ApiSettings.Key != null) {
                    await this.hj();

                    // After hj, a non-null fr or a requested disconnect ends Start silently,
                    // without raising OnConnected.
                    if (this.fr != null || this._disconnectToken.IsCancellationRequested)
                        return;

                    await this.he();
                    List<Task> tasks = new List<Task>();
                    // ht and one hp call per security run concurrently, and jt runs only after all
                    // of them finish.
                    tasks.Add(this.ht());

                    foreach (Security sec in this.Securities) {
                        tasks.Add(this.hp(sec));
                    }
                    await Task.WhenAll(tasks);
                    await this.jt();
                }
                // The status is set to Working before OnConnected fires.
                this.fq = BitgetConnectionStatus.Working;
                this.OnConnected();

                if (this.ApiSettings.Key != "" && this.ApiSettings.Key != null) {
                    if (this.ApiSettings.DemoAccount) {
                        this.hm();
                    }
                    this.hn();
                }
            }
            catch (DoublePositionException ex) {
                // Only this handler and the general handler store the error in fr and call
                // hu(false). The HTTP handler calls hu(true), and NotSupportedException
                // disconnects instead.
                this.fr = new Exception("Double position error.", ex);
                this.hu(false);
            }
            catch (NotSupportedException ex) {
                this.Disconnect();
                this.LogError("Operation is not supported.", ex, true);
            }
            catch (HttpRequestException ex) {
                this.LogError("Connection error.", ex.InnerException ?? ex, true);
                this.hu(true);
            }
            catch (Exception ex) {
                this.fr = ex;
                this.hu(false);
                this.LogError("Connection error.", ex, true);
            }
        }

#endif

        public async void LinkSecurity(Security security, SubscriptionType type, bool isSubscribed) {
            await this.SwitchToConnectorThreadAsync();

            // Only the text before the first '_' in the security code is used as the instId. A
            // code with no '_' is used whole.
            string[] codeParts = security.Code.Split('_');
            string symbol = codeParts.First();
            // One websocket request is sent for each flag set in type. A flag that is not mapped
            // throws and skips the remaining flags.
            foreach (var st in type.GetFlags()) {
                String channelType;
                switch (st) {
                    case SubscriptionType.None:
                        throw new ArgumentOutOfRangeException(nameof(type), st, "SubscriptionType.None");
                    case SubscriptionType.LeverageMargins:
                        channelType = "account";
                        break;
                    case SubscriptionType.MarketDepth:
                        channelType = "books";
                        break;
                    case SubscriptionType.TimeAndSales:
                        channelType = "trade";
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(st), st, null);
                }
                var request = new WsRequest();
                request.Operation = isSubscribed ? "subscribe" : "unsubscribe";
                request.Args = new[] {
                    new ChannelInfo() {
                            Channel = channelType,
                            InstId = symbol,
                            InstType = "SPOT"
                        }
                    };
                await this._rateLimiter.WaitAsync();
                this.SendRequest(JsonConvert.SerializeObject(request), this._ws);
            }
        }

        public async Task<LeverageRange?> GetSymbolLeverageRange(string symbolName) {
            SymbolLeverageResponce response = await this.GetSymbolLeverage(symbolName);

            if (this._disconnectToken.IsCancellationRequested)
                return null;

            // A null response also fails this check, because null?.Msg is not "success".
            if(response?.Msg != "success") {
                this.LogWarn($"Unable to get leverage for symbol {symbolName}, message from exchange: {response?.Msg}");

                return null;
            }

            return response.Data?.FirstOrDefault();
        }
        #endregion
    }
}
