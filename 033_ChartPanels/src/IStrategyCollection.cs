/*
 * Collection of ATM strategies. It lists OrderRoutingContext entries with added and removed
 * handlers and raises position-opened callbacks. It finds and applies strategies and loads and
 * saves StrategiesSettings. It adds, removes, starts, stops and releases single strategies.
 */
using System;
using System.Collections.Generic;
using OBVENO.DataFeedsCore;
using OBVENO.Strategies.ATM;
using BRARIVIA.Core.Models;
using BRARIVIA.Platform.Settings.Strategies;
using Utils.Common.Logging;

internal interface IStrategyCollection : ILoggerSource
{
	IEnumerable<OrderRoutingContext> Strategies { get; }

	void AddStrategyAddedHandler(Action<OrderRoutingContext> p);

	void RemoveStrategyAddedHandler(Action<OrderRoutingContext> p);

	void AddStrategyRemovedHandler(Action<OrderRoutingContext> p);

	void RemoveStrategyRemovedHandler(Action<OrderRoutingContext> p);

	/// <summary>
	/// Position-opened handlers receive the portfolio, security and optional TPlusLimits along with
	/// the strategy, the same triple FindStrategy looks up by.
	/// </summary>
	void AddPositionOpenedHandler(Action<Portfolio, Security, TPlusLimits?, IATMStrategy> p);

	void RemovePositionOpenedHandler(Action<Portfolio, Security, TPlusLimits?, IATMStrategy> p);

	IATMStrategy FindStrategy(Portfolio portfolio, Security security, TPlusLimits? tPlusLimits);

	/// <summary>
	/// Besides that triple and the strategy, this also takes a Contract and a saveTemplate flag.
	/// </summary>
	void ApplyStrategy(Contract p0, Portfolio portfolio, Security security, TPlusLimits? tPlusLimits, IATMStrategy strategy, bool saveTemplate);

	void SetSettings(StrategiesSettings p0);

	StrategiesSettings GetSettings();

	void Load();

	void Save();

	void AddStrategy(IATMStrategy p0);

	void RemoveStrategy(IATMStrategy p0);

	void StartStrategy(IATMStrategy p0);

	void StopStrategy(IATMStrategy p0);

	void ReleaseStrategy(IATMStrategy p0);
}
