/*
 * Sends order registration, modification and cancellation either to a matching ATM strategy or
 * straight to the data feed host, and sends position closing to the host only. Each order call
 * looks up a strategy by the order's portfolio, security and T+ limits, then asks a Try helper to
 * hand the order to that strategy. The host gets the order only when the helper returns false. A
 * helper returns true only for a strategy that exists, is Active and is activated. It logs any
 * exception and returns false, so a strategy call that throws falls back to the host. Null
 * arguments throw, but errors from the lookup or the host are logged and not rethrown.
 */
using System;
using OBVENO.DataFeedsCore;
using OBVENO.Strategies;
using Utils.Common.Logging;
using Position = OBVENO.DataFeedsCore.Position;

/// <summary>
/// Адаптер торговли стратегией
/// </summary>
internal sealed class OrderForwarder : IOrderExecutionHandler
{
    /// <summary>
    /// Провайдер данных позиций и ордеров
    /// </summary>
    private readonly IDataFeedHost _provider;
    /// <summary>
    /// Локатор атм стратегии
    /// </summary>
    private readonly IStrategyCollection _atmLocator;

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="provider">Провайдер данных позиций и ордеров</param>
    /// <param name="atmLocator">Локатор атм стратегии</param>
    public OrderForwarder(IDataFeedHost provider, IStrategyCollection atmLocator)
    {
        // Both dependencies are checked here so that the order methods can use them later without
        // null checks.
        if (provider == null)
        {
            throw new ArgumentNullException(nameof(provider));
        }

        if (atmLocator == null)
        {
            throw new ArgumentNullException(nameof(atmLocator));
        }

        _provider = provider;
        _atmLocator = atmLocator;
    }

    /// <summary>
    /// Зарегистрировать ордер
    /// </summary>
    /// <param name="order">Ордер</param>
    /// <param name="tPlusLimits">T+ лимиты</param>
    public void OnOrderSent(Order order, TPlusLimits? tPlusLimits)
    {
        if (order == null)
        {
            throw new ArgumentNullException(nameof(order));
        }

        // Exceptions from the strategy lookup or from the host are logged here and are not passed
        // on to the caller.
        try
        {
            // The lookup may return null when no strategy fits; the helper treats null as a
            // strategy that is not active.
            var atmStrategy = _atmLocator.FindStrategy(order.Portfolio, order.Security, tPlusLimits);

            // The helper returns false when no active strategy took the order, so the host
            // registers it instead; an order never goes to both.
            if (!TryOpenOrderByAtmStrategyState(atmStrategy, order))
            {
                _provider.RegisterOrder(order);
            }
        }
        catch (Exception exception)
        {
            this.LogError("Возникла ошибка при попытке регистрации ордера.", exception);
        }
    }

    /// <summary>
    /// Изменить ордер
    /// </summary>
    /// <param name="oldOrder">Прошлый ордер</param>
    /// <param name="newOrder">Новый ордер</param>
    /// <param name="tPlusLimits">T+ лимиты</param>
    public void OnOrderModified(Order oldOrder, Order newOrder, TPlusLimits? tPlusLimits)
    {
        if (oldOrder == null)
        {
            throw new ArgumentNullException(nameof(oldOrder));
        }

        if (newOrder == null)
        {
            throw new ArgumentNullException(nameof(newOrder));
        }

        try
        {
            // The strategy is looked up by the old order's portfolio and security; the new order's
            // values play no part in the lookup.
            var atmStrategy = _atmLocator.FindStrategy(oldOrder.Portfolio, oldOrder.Security, tPlusLimits);

            if (!TryModifyOrderByAtmStrategyState(atmStrategy, oldOrder, newOrder))
            {
                // This is reached when no strategy is active, or when the strategy's ModifyOrder
                // threw and the helper logged it.
                _provider.ModifyOrder(oldOrder, newOrder);
            }
        }
        catch (Exception exception)
        {
            this.LogError("Возникла ошибка при попытке модификации ордера.", exception);
        }
    }

    /// <summary>
    /// Отменить ордер
    /// </summary>
    /// <param name="order">Ордер</param>
    /// <param name="tPlusLimits">T+ лимиты</param>
    public void OnOrderCanceled(Order order, TPlusLimits? tPlusLimits)
    {
        if (order == null)
        {
            throw new ArgumentNullException(nameof(order));
        }

        try
        {
            var atmStrategy = _atmLocator.FindStrategy(order.Portfolio, order.Security, tPlusLimits);

            if (!TryCancelOrderByAtmStrategyState(atmStrategy, order))
            {
                // Cancellation goes to the host on the same fallback rule as registration and
                // modification.
                _provider.CancelOrder(order);
            }
        }
        catch (Exception exception)
        {
            this.LogError("Возникла ошибка при попытке отмены ордера.", exception);
        }
    }

    /// <summary>
    /// Закрыть позицию
    /// </summary>
    /// <param name="position">Позиция</param>
    public void OnPositionClosed(Position position)
    {
        try
        {
            // Positions skip the strategy lookup entirely, and position is not checked for null
            // here, so a failure surfaces only as a logged error.
            _provider.ClosePosition(position);
        }
        catch (Exception exception)
        {
            this.LogError("Возникла ошибка при попытке закрытия позиции.", exception);
        }
    }

    /// <summary>
    /// Попытаться открыть ордер в OBVENO стратегии
    /// </summary>
    /// <param name="atmStrategy">OBVENO стратегия</param>
    /// <param name="order">Ордер</param>
    /// <returns>Полученный результат</returns>
    private bool TryOpenOrderByAtmStrategyState(OBVENO.Strategies.ATM.IATMStrategy? atmStrategy, Order order)
    {
        try
        {
            #region Проверки

            // With a null strategy, ?. yields null, which is not equal to Active, so the condition
            // short-circuits and IsActivated is never read on null.
            if (atmStrategy?.State == StrategyStates.Active && atmStrategy.IsActivated)
            {
                atmStrategy.OpenOrder(order, false);
                return true;
            }

            #endregion

            return false;
        }
        catch (Exception exception)
        {
            this.LogError("Возникла ошибка при попытке открытия ордера в стратегии.", exception);
            // Returning false after a logged failure makes the calling method pass the same order
            // to the host.
            return false;
        }
    }

    /// <summary>
    /// Попытаться модифицировать ордер в OBVENO стратегии
    /// </summary>
    /// <param name="atmStrategy">OBVENO стратегия</param>
    /// <param name="oldOrder">Прошлый ордер</param>
    /// <param name="newOrder">Новый ордер</param>
    /// <returns>Полученный результат</returns>
    private bool TryModifyOrderByAtmStrategyState(OBVENO.Strategies.ATM.IATMStrategy? atmStrategy, Order oldOrder, Order newOrder)
    {
        try
        {
            #region Проверки

            if (atmStrategy?.State == StrategyStates.Active && atmStrategy.IsActivated)
            {
                atmStrategy.ModifyOrder(oldOrder, newOrder, false);
                return true;
            }

            #endregion

            return false;
        }
        catch (Exception exception)
        {
            this.LogError("Возникла ошибка при попытке модификации ордера в стратегии.", exception);
            return false;
        }
    }

    /// <summary>
    /// Попытаться отменить ордер в OBVENO стратегии
    /// </summary>
    /// <param name="atmStrategy">OBVENO стратегия</param>
    /// <param name="order">Ордер</param>
    /// <returns>Полученный результат</returns>
    private bool TryCancelOrderByAtmStrategyState(OBVENO.Strategies.ATM.IATMStrategy? atmStrategy, Order order)
    {
        try
        {
            #region Проверки

            // The same two-part gate as the open and modify helpers: the State must be Active and
            // IsActivated must be true.
            if (atmStrategy?.State == StrategyStates.Active && atmStrategy.IsActivated)
            {
                atmStrategy.CancelOrder(order, false);
                return true;
            }

            #endregion

            return false;
        }
        catch (Exception exception)
        {
            this.LogError("Возникла ошибка при попытке отмены ордера в стратегии.", exception);
            return false;
        }
    }
}
