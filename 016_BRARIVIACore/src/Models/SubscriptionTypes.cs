/*
 * A flag set of the data to subscribe to. OnlineData is bits 0–3, value 15, and HistoricalData is
 * bits 5–7, value 224; LastTrade, value 16, is in neither.
 */
namespace BRARIVIA.Core.Models;

using System;

[Flags]
public enum SubscriptionTypes
{
    None = 0,
    Prints = 1,
    Best = 1 << 1,
    Quotes = 1 << 2,
    Level2 = 1 << 3,
    OnlineData = Prints | Best | Quotes | Level2,

    LastTrade = 1 << 4,

    BigTrades = 1 << 5,
    VolumeCandles = 1 << 6,
    AllPrices = 1 << 7,
    HistoricalData = BigTrades | VolumeCandles | AllPrices
}
