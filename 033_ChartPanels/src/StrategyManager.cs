/*
 * Keeps ATM strategies in two maps: one slot per (account id, security, T+ limit) key, and each
 * registered strategy mapped to its routing context. Strategies are rebuilt from saved settings
 * and linked to a portfolio, contract and security. Linking is retried whenever the data feed
 * reports new portfolios or a security result. Registering a strategy gives it a data-feed adapter
 * and forwards its notifications to the dialog service. Binding a slot, detaching a strategy and
 * replacing one all go through AtmChanged and Disconnect, which raise the added, removed and
 * changed events.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using OBVENO.DataFeedsCore;
using OBVENO.Strategies;
using OBVENO.Strategies.ATM;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Server;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Platform.Settings.Strategies;
using Utils.Common.Collections;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;
using Utils.Common.Serialization;

internal sealed class StrategyManager : BaseLoggerSource, IStrategyCollection, ILoggerSource
{
    private readonly IDataFeedSession _connector;
    private readonly ISerializer _serializer;
    private readonly IDialogService2 _notificationService;
    private readonly HistoryMarketDataSource _currentInstrumentProvider;
    private readonly IInstrumentsProvider _instrumentsProvider;

    /// <summary>
    /// Slot per account id, security and T+ limit. AtmChanged can write null into a slot when a
    /// strategy is detached, so a key may exist while holding no strategy.
    /// </summary>
    private readonly SyncDictionary<ValueTuple<string, Security, TPlusLimits?>, IATMStrategy> _atmStrategies =
        new SyncDictionary<ValueTuple<string, Security, TPlusLimits?>, IATMStrategy>();

    /// <summary>
    /// Each registered strategy mapped to the routing context that was built for it. Its Cache is
    /// what Strategies enumerates.
    /// </summary>
    private readonly SyncDictionary<IATMStrategy, OrderRoutingContext> _strategiesByStrategy =
        new SyncDictionary<IATMStrategy, OrderRoutingContext>();

    public StrategyManager(IDataFeedSession connector, ISerializer serializer,
        IDataFeedConnector dataFeedConnector,
        IDialogService2 notificationService,
        HistoryMarketDataSource currentInstrumentProvider, IInstrumentsProvider instrumentsProvider)
    {
        if (connector == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805339854));
        }

        if (serializer == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805339861));
        }

        if (dataFeedConnector == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805339808));
        }

        if (notificationService == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805339823));
        }

        if (currentInstrumentProvider == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805339834));
        }

        if (instrumentsProvider == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805339777));
        }

        // The data-feed connector is checked but not stored; it is only used below to subscribe to
        // new-portfolio notifications.
        base.LoggerName = EmbeddedStringLoader.Lookup(1805339788);
        this._connector = connector;
        this._serializer = serializer;
        this._notificationService = notificationService;
        this._currentInstrumentProvider = currentInstrumentProvider;
        this._instrumentsProvider = instrumentsProvider;
        // Every batch of new portfolios re-runs ReloadStrategies, so strategies whose account was
        // unavailable at load time get linked later.
        dataFeedConnector.NewPortfolios += this.OnNewPortfolios;
    }

    public IEnumerable<OrderRoutingContext> Strategies
    {
        get
        {
            return this._strategiesByStrategy.Cache;
        }
    }

    private event Action<OrderRoutingContext>? StrategyRemoved;

    private event Action<OrderRoutingContext>? StrategyAdded;

    private event Action<Portfolio, Security, TPlusLimits?, IATMStrategy?>? StrategyChanged;

    public void AddStrategyAddedHandler(Action<OrderRoutingContext> handler)
    {
        this.StrategyAdded += handler;
    }

    public void RemoveStrategyAddedHandler(Action<OrderRoutingContext> handler)
    {
        this.StrategyAdded -= handler;
    }

    public void AddStrategyRemovedHandler(Action<OrderRoutingContext> handler)
    {
        this.StrategyRemoved += handler;
    }

    public void RemoveStrategyRemovedHandler(Action<OrderRoutingContext> handler)
    {
        this.StrategyRemoved -= handler;
    }

    /// <summary>
    /// Despite the method name, this subscribes to StrategyChanged, which fires whenever a slot is
    /// bound, replaced or cleared. When it is cleared, the strategy argument is null.
    /// </summary>
    public void AddPositionOpenedHandler(Action<Portfolio, Security, TPlusLimits?, IATMStrategy?> handler)
    {
        this.StrategyChanged += handler;
    }

    public void RemovePositionOpenedHandler(Action<Portfolio, Security, TPlusLimits?, IATMStrategy?> handler)
    {
        this.StrategyChanged -= handler;
    }

    /// <summary>
    /// Returns null when either the portfolio or the security is null, without touching the slot
    /// map.
    /// </summary>
    public IATMStrategy? FindStrategy(Portfolio? portfolio, Security? security, TPlusLimits? tPlusLimit)
    {
        return this.GetAtmStrategy(portfolio, security, tPlusLimit);
    }

    /// <summary>
    /// Stamps the target portfolio, security and limit onto the strategy, then binds it into the
    /// slot and registers a new routing context for it. The strategy is started only when
    /// saveStrategyAfter is true, because that flag is passed through as needConnect.
    /// </summary>
    public void ApplyStrategy(Contract contract, Portfolio portfolio, Security? security,
        TPlusLimits? tPlusLimit, IATMStrategy? atmStrategy, bool saveStrategyAfter = false)
    {
        if (contract == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805340001));
        }

        if (portfolio == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805340012));
        }

        if (atmStrategy != null)
        {
            atmStrategy.Portfolio = portfolio;
            atmStrategy.Security = security;
            atmStrategy.TPlusLimit = tPlusLimit;
        }

        this.AtmChanged(portfolio, security, contract, tPlusLimit, atmStrategy, true, saveStrategyAfter);
    }

    /// <summary>
    /// Detaches every registered strategy, empties both maps and loads the given settings. An
    /// exception is logged rather than thrown, so a failure midway can leave only some strategies
    /// loaded.
    /// </summary>
    public void SetSettings(StrategiesSettings strategiesSettings)
    {
        if (strategiesSettings == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805340027));
        }

        try
        {
            foreach (OrderRoutingContext item in this.Strategies)
            {
                IATMStrategy strategy = item.GetAtmStrategy();

                this.Disconnect(strategy);
            }

            this._atmStrategies.Clear();
            this._strategiesByStrategy.Clear();
            this.LoadStrategies(strategiesSettings.Strategies);
        }
        catch (Exception exception)
        {
            this.LogError(EmbeddedStringLoader.Lookup(1805339974), exception, true);
        }
    }

    /// <summary>
    /// Items whose strategy fails to serialize are logged and left out of the returned array rather
    /// than failing the whole call.
    /// </summary>
    public StrategiesSettings GetSettings()
    {
        StrategiesSettings result = new StrategiesSettings
        {
            Strategies = this.StrategiesToSerializable().ToArray<StrategySettings>()
        };
        return result;
    }

    /// <summary>
    /// The collection's Load, in the interface's order between GetSettings and Save.
    /// </summary>
    void IStrategyCollection.Load() => RemoveAllStrategies();

    /// <summary>
    /// The slot map is cleared first, so Disconnect finds no matching slot for any strategy. The
    /// slot branch is skipped, and StrategyChanged is not raised for these removals.
    /// </summary>
    public void RemoveAllStrategies()
    {
        this._atmStrategies.Clear();
        foreach (OrderRoutingContext item in this.Strategies)
        {
            IATMStrategy strategy = item.GetAtmStrategy();
            this.Disconnect(strategy);
        }
    }

    /// <summary>
    /// Stops every strategy currently in the Active state; inactive ones are left as they are.
    /// </summary>
    public void Save()
    {
        foreach (OrderRoutingContext item in this.Strategies)
        {
            if (item.GetAtmStrategy().State == StrategyStates.Active)
            {
                this.StopStrategy(item.GetAtmStrategy());
            }
        }
    }

    public void AddStrategy(IATMStrategy strategy)
    {
        if (strategy == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805339939));
        }

        try
        {
            this.Disconnect(strategy);
        }
        catch (Exception exception)
        {
            this.LogError($"{EmbeddedStringLoader.Lookup(1805339950)}{strategy}{EmbeddedStringLoader.Lookup(1805339960)}", exception, true);
        }
    }

    public void RemoveStrategy(IATMStrategy strategy)
    {
        if (strategy == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805339923));
        }

        try
        {
            try
            {
                // The not-activated message is suppressed during Start and Activate. The finally
                // block turns it back on even when either call throws.
                strategy.ShowStrategyNotActivatedMessage = false;
                if (strategy.State != StrategyStates.Active)
                {
                    strategy.Start();
                }

                strategy.Activate();
            }
            finally
            {
                strategy.ShowStrategyNotActivatedMessage = true;
            }
        }
        catch (Exception exception)
        {
            this.LogError($"{EmbeddedStringLoader.Lookup(1805339934)}{strategy}{EmbeddedStringLoader.Lookup(1805339960)}", exception, true);
        }
    }

    /// <summary>
    /// The null check sits outside the try, so null still throws, while a failing Start is only
    /// logged. StopStrategy and ReleaseStrategy follow the same pattern.
    /// </summary>
    public void StartStrategy(IATMStrategy strategy)
    {
        if (strategy == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805340142));
        }

        try
        {
            strategy.Start();
        }
        catch (Exception exception)
        {
            this.LogError($"{EmbeddedStringLoader.Lookup(1805340149)}{strategy}{EmbeddedStringLoader.Lookup(1805339960)}", exception, true);
        }
    }

    public void StopStrategy(IATMStrategy strategy)
    {
        if (strategy == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805340102));
        }

        try
        {
            strategy.Stop();
        }
        catch (Exception exception)
        {
            this.LogError($"{EmbeddedStringLoader.Lookup(1805340109)}{strategy}{EmbeddedStringLoader.Lookup(1805339960)}", exception, true);
        }
    }

    public void ReleaseStrategy(IATMStrategy strategy)
    {
        if (strategy == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805340121));
        }

        try
        {
            strategy.Suspend();
        }
        catch (Exception exception)
        {
            this.LogError($"{EmbeddedStringLoader.Lookup(1805340068)}{strategy}{EmbeddedStringLoader.Lookup(1805339960)}", exception, true);
        }
    }

    /// <summary>
    /// Both portfolio and security must be present before a slot key can be built from the account
    /// id.
    /// </summary>
    private IATMStrategy? GetAtmStrategy(Portfolio? portfolio, Security? security, TPlusLimits? tPlusLimit)
    {
        IATMStrategy? result;
        if (portfolio == null)
        {
            result = null;
        }
        else
        {
            if (security == null)
            {
                result = null;
            }
            else
            {
                result = this.GetAtmStrategy(portfolio!.AccountID, security!, tPlusLimit);
            }
        }
        return result;
    }

    private IATMStrategy? GetAtmStrategy(string accountId, Security? security, TPlusLimits? tPlusLimit)
    {
        return this._atmStrategies.TryGetValue(new ValueTuple<string, Security, TPlusLimits?>(accountId, security!, tPlusLimit));
    }

    private OrderRoutingContext GetStrategyItem(IATMStrategy strategy)
    {
        return this._strategiesByStrategy.TryGetValue(strategy);
    }

    /// <summary>
    /// Stops the strategy and looks up its routing context. If the slot for that context still
    /// points at this strategy, the slot is emptied. After that the strategy is unhooked from
    /// notifications and its connector, dropped from the registry, and StrategyRemoved is raised.
    /// </summary>
    private void Disconnect(IATMStrategy strategy)
    {
        strategy.Stop();
        OrderRoutingContext itemForStrategy = this.GetStrategyItem(strategy);
        Portfolio portfolio = itemForStrategy.GetPortfolio();
        Security security = itemForStrategy.Security;
        Contract contract = itemForStrategy.Contract;
        TPlusLimits? tPlusLimit = itemForStrategy.TPlusLimit;
        IATMStrategy? atmStrategy = this.GetAtmStrategy(itemForStrategy.AccountId, security, tPlusLimit);
        if (atmStrategy == strategy)
        {
            // With a portfolio or security known, AtmChanged writes null into the slot and raises
            // StrategyChanged. Otherwise every slot holding this strategy is removed outright.
            if (portfolio != null || security != null)
            {
                this.AtmChanged(itemForStrategy, null, false, false);
            }
            else
            {
                this._atmStrategies.RemoveWhere((KeyValuePair<ValueTuple<string, Security, TPlusLimits?>, IATMStrategy> t) => t.Value == strategy);
            }
        }

        strategy.ShowNotification -= this.ShowStrategyNotificationHandler;
        strategy.Connector = null;
        this._strategiesByStrategy.Remove(strategy);
        this.StrategyRemoved?.Invoke(itemForStrategy);
    }

    /// <summary>
    /// Parents the strategy's logger to this manager and gives it a data-feed adapter built from
    /// the routing context, the session and a resolved market-depth gate. It then subscribes to its
    /// notifications, registers it and raises StrategyAdded. Failures are logged, not thrown.
    /// </summary>
    private void AddStrategy(OrderRoutingContext item)
    {
        if (item == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805340087));
        }

        try
        {
            ILoggerSource? loggerSource = item.GetAtmStrategy() as ILoggerSource;
            if (loggerSource != null)
            {
                loggerSource.SetParentLoggerSource(this);
            }

            MarketDepthGate marketDepthGate = ResolveExtension.Resolve<MarketDepthGate>(this);
            item.GetAtmStrategy().Connector = new DataFeedAdapter(item, this._connector, marketDepthGate);
            item.GetAtmStrategy().ShowNotification += this.ShowStrategyNotificationHandler;
            this._strategiesByStrategy.Add(item.GetAtmStrategy(), item);
            this.StrategyAdded?.Invoke(item);
        }
        catch (Exception exception)
        {
            this.LogError(EmbeddedStringLoader.Lookup(1805340034), exception, true);
        }
    }

    /// <summary>
    /// The portfolio list itself is ignored; any arrival triggers a full relink.
    /// </summary>
    private void OnNewPortfolios(IEnumerable<Portfolio> _)
    {
        this.ReloadStrategies();
    }

    /// <summary>
    /// Only items still flagged confirmed are revisited. In this class that flag marks a loaded
    /// strategy not yet bound into a slot. Once relinking finds both a portfolio and a security,
    /// the flag is cleared and the slot is filled without restarting the strategy. For example, an
    /// item loaded before its account appeared stays flagged until a NewPortfolios batch contains
    /// an unlocked portfolio with that account id.
    /// </summary>
    private void ReloadStrategies()
    {
        foreach (OrderRoutingContext item in this.Strategies.Where(x => x.GetIsConfirmed()))
        {
            IATMStrategy strategy = item.GetAtmStrategy();

            this.LinkPortfolio(item, strategy);

            if (item.GetPortfolio() != null)
            {
                Security security = item.Security;
                if (security != null)
                {
                    item.SetIsConfirmed(false);
                    this.AtmChanged(item, strategy, false, false);
                }
            }
        }
    }

    private void LoadStrategies(IEnumerable<StrategySettings> strategiesToLoad)
    {
        foreach (StrategySettings strategySettings in strategiesToLoad)
        {
            this.LoadStrategy(strategySettings);
        }
    }

    /// <summary>
    /// Picks the first unlocked portfolio whose account id matches the item, or null if none does.
    /// The contract is resolved from the stored session id; when no contract is found, the item's
    /// security is left untouched.
    /// </summary>
    private void LinkPortfolio(OrderRoutingContext item, IATMStrategy atmStrategy)
    {
        IEnumerable<Portfolio> portfolios = ((IDataFeedConnector)this._connector).Portfolios;
        atmStrategy.Portfolio = portfolios == null
            ? null
            : portfolios.FirstOrDefault(delegate (Portfolio x)
            {
                if (x.AccountID == item.AccountId && !x.IsLocked)
                {
                    return true;
                }
                return false;
            });
        item.SetPortfolio(atmStrategy.Portfolio);
        Contract contract = this._instrumentsProvider.TryGetContractById(item.GetSessionId());

        if (contract != null)
        {
            item.Contract = contract;
            InstrumentFeed currentInstrument = this._currentInstrumentProvider.FindInstrument(contract);
            if (currentInstrument != null && atmStrategy.Portfolio != null)
            {
                // If the security cannot be resolved yet, the item is marked subscribed and
                // SecurityChanged is hooked, so a later security result re-runs ReloadStrategies.
                // Once resolved, the hook is removed and the subscribed flag is cleared.
                atmStrategy.Security = ((ISecurityResolver)this._connector).FindSecurity(currentInstrument, atmStrategy.Portfolio);
                if (atmStrategy.Security == null)
                {
                    item.SetIsSubscribed(true);
                    currentInstrument.AddSecurityResultHandler(this.SecurityChanged);
                    this._currentInstrumentProvider.SubscribeInstrument(currentInstrument);
                }
                else
                {
                    bool disconnected = item.GetIsSubscribed();
                    if (disconnected)
                    {
                        item.SetIsSubscribed(false);
                        currentInstrument.RemoveSecurityResultHandler(this.SecurityChanged);
                    }
                }
            }
            // Copies whatever security the strategy now holds, which may be null, over the item's
            // security.
            item.Security = atmStrategy.Security;
        }
    }

    /// <summary>
    /// Rebuilds one strategy from settings and marks its context as pending confirmation before
    /// linking. If linking already yields a portfolio and security, the slot is bound at once. That
    /// raises StrategyChanged before AddStrategy registers the item and raises StrategyAdded. Any
    /// exception is logged and that entry is skipped.
    /// </summary>
    private void LoadStrategy(StrategySettings settings)
    {
        try
        {
            IATMStrategy atmStrategy = this._serializer.Deserialize<IATMStrategy>(settings.Strategy, true);

            OrderRoutingContext item = new OrderRoutingContext
            {
                AccountId = settings.AccountId
            };
            item.SetSessionId(settings.ContractId);
            item.SecurityId = settings.SecurityId;
            item.TPlusLimit = settings.TPlusLimit;
            item.SetAtmStrategy(atmStrategy);
            item.SetIsConfirmed(true);

            ILoggerSource? loggerSource = atmStrategy as ILoggerSource;
            if (loggerSource != null)
            {
                loggerSource.SetParentLoggerSource(this);
            }
            atmStrategy.TPlusLimit = item.TPlusLimit;

            this.LinkPortfolio(item, atmStrategy);

            if (item.GetPortfolio() != null && item.Security != null)
            {
                item.SetIsConfirmed(false);
                this.AtmChanged(item, atmStrategy, false, false);
            }
            this.AddStrategy(item);
        }
        catch (Exception exception)
        {
            this.LogError(EmbeddedStringLoader.Lookup(1805340056), exception, true);
        }
    }

    /// <summary>
    /// Forwards each strategy notification to the dialog service as a confirmation using its title,
    /// message and error flag.
    /// </summary>
    private void ShowStrategyNotificationHandler(object? sender, StrategyNotificationEventArgs e)
    {
        this._notificationService.ShowConfirmation(e.Title, e.Message, e.IsError, null);
    }

    /// <summary>
    /// Lazy: serialization happens while the caller enumerates, and entries that fail are skipped.
    /// </summary>
    private IEnumerable<StrategySettings> StrategiesToSerializable()
    {
        foreach (OrderRoutingContext item in this.Strategies)
        {
            if (this.TryGetStrategySettings(item, out StrategySettings? settings))
            {
                yield return settings!;
            }
        }
    }

    private bool TryGetStrategySettings(OrderRoutingContext item, out StrategySettings? result)
    {
        bool succeeded;
        try
        {
            result = new StrategySettings
            {
                SecurityId = item.SecurityId,
                AccountId = item.AccountId,
                ContractId = item.GetSessionId(),
                TPlusLimit = item.TPlusLimit,
                Strategy = this._serializer.SerializeAsString(item.GetAtmStrategy(), true)
            };
            succeeded = true;
        }
        catch (Exception ex)
        {
            this.LogError(EmbeddedStringLoader.Lookup(1805340286), ex, true);
            result = null;
            succeeded = false;
        }
        return succeeded;
    }

    /// <summary>
    /// Unpacks the routing context's portfolio, security, contract and limit into the full
    /// overload.
    /// </summary>
    private void AtmChanged(OrderRoutingContext item, IATMStrategy? atmStrategy, bool updateStrategy, bool needConnect)
    {
        this.AtmChanged(item.GetPortfolio(), item.Security, item.Contract, item.TPlusLimit, atmStrategy, updateStrategy, needConnect);
    }

    /// <summary>
    /// Binds atmStrategy into the slot for the portfolio's account id, security and limit. Nothing
    /// happens if the slot already holds the same strategy, including when both are null.
    /// </summary>
    private void AtmChanged(Portfolio portfolio, Security? security, Contract contract, TPlusLimits? tPlusLimit, IATMStrategy? atmStrategy, bool updateStrategy, bool needConnect)
    {
        ValueTuple<string, Security, TPlusLimits?> strategyKey = new ValueTuple<string, Security, TPlusLimits?>(portfolio.AccountID, security!, tPlusLimit);
        IATMStrategy? previousStrategy = this._atmStrategies.TryGetValue(strategyKey);
        if (previousStrategy == atmStrategy)
        {
            return;
        }

        // The slot is overwritten before the previous strategy is disconnected. The nested
        // Disconnect then no longer finds that strategy in the slot and does not call back into
        // this method.
        this._atmStrategies[strategyKey] = atmStrategy!;
        if (previousStrategy != null)
        {
            this.Disconnect(previousStrategy!);
        }

        if (atmStrategy == null)
        {
            this.StrategyChanged?.Invoke(portfolio, security!, tPlusLimit, null);
            return;
        }

        // Example: ApplyStrategy with a new strategy over a slot holding an old one. The old
        // strategy is disconnected (StrategyRemoved), a fresh context is registered
        // (StrategyAdded), the strategy is started only if needConnect, then StrategyChanged
        // reports the new one.
        if (updateStrategy)
        {
            OrderRoutingContext item = new OrderRoutingContext();
            item.SetAtmStrategy(atmStrategy!);
            item.Security = security!;
            item.SecurityId = security?.SecurityId;
            item.SetPortfolio(portfolio);
            item.AccountId = portfolio.AccountID;
            item.Contract = contract;
            item.SetSessionId(contract.Id);
            item.TPlusLimit = tPlusLimit;
            this.AddStrategy(item);
        }
        if (needConnect)
        {
            this.StartStrategy(atmStrategy!);
        }
        this.StrategyChanged?.Invoke(portfolio, security!, tPlusLimit, atmStrategy);
    }

    /// <summary>
    /// Sender and arguments are ignored; any security result relinks all pending strategies.
    /// </summary>
    private void SecurityChanged(InstrumentFeed sender, Security _, IDataFeedConnector ___)
    {
        this.ReloadStrategies();
    }
}
