/*
 * Passes market data entities on to a handler. For contracts that have not yet received real depth
 * data, it also makes up a best bid and ask around each new trade price. Per-contract state in a
 * dictionary records whether a depth snapshot or update was seen and which trade was last used.
 * Once a contract has seen depth data, its made-up quotes stop until Clear resets all state.
 * Generated quotes reach the handler before the trade itself.
 */
using BRARIVIA.Core.Models;
using System;
using System.Collections.Generic;
using Utils.Common.Collections;

/// <summary>
/// Формирование котировок стакана на основе сделок
/// </summary>
internal sealed class MarketDepthGenerator
{
    private readonly Action<IEntity> _handler;
    private readonly Random _random;
    private readonly Dictionary<Contract, ContractState> _states = new Dictionary<Contract, ContractState>();

    public MarketDepthGenerator(Action<IEntity> handler)
    {
        if (handler == null)
            throw new ArgumentNullException(nameof(handler));

        _handler = handler;
        // Seeded from the current millisecond, a value from 0 to 999.
        _random = new Random(DateTime.Now.Millisecond);
    }

    /// <summary>
    /// Обработка входящих данных
    /// </summary>
    public void ProcessEntity(IEntity entity)
    {
        if (entity == null)
            throw new ArgumentNullException(nameof(entity));

        switch (entity.EntityType)
        {
            case EntityTypes.MarketDepthSnapshot:
                var snapshot = (MarketDepthSnapshot)entity;
                // Any real depth data marks the contract, so later trades no longer produce
                // made-up quotes.
                _states.GetOrAdd(snapshot.Contract).SetPendingUpdate(true);
                break;
            case EntityTypes.MarketDepth:
                var depth = (MarketDepth)entity;
                _states.GetOrAdd(depth.Contract).SetPendingUpdate(true);
                break;
            case EntityTypes.Trade:
                var trade = (Trade)entity;
                ProcessTrade(_states.GetOrAdd(trade.Contract), trade);
                break;
        }

        _handler(entity);
    }

    /// <summary>
    /// Очистка состояния
    /// </summary>
    public void Clear()
    {
        _states.Clear();
    }

    private void ProcessTrade(ContractState state, Trade trade)
    {
        var lastTrade = state.GetLastTrade();
        // A trade is also skipped when its price and direction both repeat the last used trade, so
        // a run of equal trades yields one quote pair; a change in either makes a new pair.
        if (state.HasPendingUpdate() || lastTrade != null && lastTrade.Price == trade.Price && lastTrade.Direction == trade.Direction)
            return;

        state.SetLastTrade(trade);

        // Example with tick 0.5 and a trade at 100: Between gives bid 99.5 and ask 100.5; Buy
        // gives bid 99.5 and ask 100; Sell gives bid 100 and ask 100.5.
        switch (trade.Direction)
        {
            case TradeDirections.Between:
                UpdateQuotes(state, trade, decimal.One, decimal.One);
                break;
            case TradeDirections.Buy:
                UpdateQuotes(state, trade, decimal.One, decimal.Zero);
                break;
            case TradeDirections.Sell:
                UpdateQuotes(state, trade, decimal.Zero, decimal.One);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(trade.Direction), trade.Direction, null);
        }

        _handler(state.Bid);
        _handler(state.Ask);
    }

    private void UpdateQuotes(ContractState state, Trade trade, decimal bidShift, decimal askShift)
    {
        var contract = trade.Contract;
        var tickSize = contract.TickSize;
        state.Bid = CreateDepth(contract, MarketDataTypes.Bid, trade, -tickSize * bidShift);
        state.Ask = CreateDepth(contract, MarketDataTypes.Ask, trade, tickSize * askShift);
    }

    private MarketDepth CreateDepth(Contract contract, MarketDataTypes type, Trade trade, decimal offset)
    {
        // Volume is the trade volume times a random integer from 1 to 9, because the upper bound
        // of Next is exclusive.
        var multiplier = _random.Next(1, 10);
        return new MarketDepth
        {
            Contract = contract,
            Type = type,
            Time = trade.Time,
            Price = trade.Price + offset,
            Volume = trade.Volume * multiplier,
            Ecn = trade.Ecn
        };
    }

    private sealed class ContractState
    {
        private bool _hasPendingUpdate;
        private Trade _lastTrade;

        public bool HasPendingUpdate() => _hasPendingUpdate;

        public void SetPendingUpdate(bool value) => _hasPendingUpdate = value;

        public Trade GetLastTrade() => _lastTrade;

        public void SetLastTrade(Trade trade) => _lastTrade = trade;

        public MarketDepth Bid { get; set; }

        public MarketDepth Ask { get; set; }
    }
}
