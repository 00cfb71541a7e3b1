/*
 * Builds volume candles for one contract under a ScaleSettings. It exposes the built list and the
 * last candle, and raises events as candles are created, changed, finished or removed.
 * ProcessEndOfSession and Clear act on that shared state.
 */
namespace BRARIVIA.Core.Candles.Creators;

using System;
using System.Collections.Generic;
using Models;
using BRARIVIA.Core.DataProvider;

public interface ICandleCreator
{
    Contract Contract { get; }

    ScaleSettings ScaleSettings { get; set; }

    IReadOnlyList<VolumeCandle> Candles { get; }

    VolumeCandle LastCandle { get; }

    event Action<VolumeCandle> CandleCreated;

    event Action<VolumeCandle> CandleRemoved;

    event Action<VolumeCandle> CandleChanged;

    event Action<VolumeCandle> CandleFinished;

    void ProcessEndOfSession();

    void Clear();
}
