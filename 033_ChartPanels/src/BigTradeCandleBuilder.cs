/*
 * Builds one candle per big trade from its prints, keeping trades whose cumulative volume is at
 * least the minimum and below the maximum, where a maximum of zero means no upper limit.
 * AddNewTrade appends a candle for a new trade. OnBigTradeUpdate rebuilds the last candle while
 * the same trade grows, removes it once the maximum is reached, and otherwise passes the trade on
 * as new. Both methods share _currentTrade under _sync.
 */
using OBVENO.Types;

/// <summary>
/// Candles payload.
/// </summary>
public sealed class BigTradeCandleBuilder : CandleCreator
{
	private readonly int _minVolume;
	private readonly int _maxVolume;
	private readonly object _sync = new();
	private BigTrade _currentTrade;

	/// <summary>
	/// Initializes a new instance of the <see cref="BigTradeCandleBuilder"/> class.
	/// </summary>
	/// <param name="minVolume">Min volume filter.</param>
	/// <param name="maxVolume">Max volume filter.</param>
	/// <param name="instrumentInfo">Instrument info.</param>
	public BigTradeCandleBuilder(int minVolume, int maxVolume, decimal instrumentInfo)
		: base(instrumentInfo, null)
	{
		_minVolume = minVolume;
		_maxVolume = maxVolume;
	}

	/// <inheritdoc />
	public override void AddNewTrade(BigTrade trade)
	{
		lock (_sync)
		{
			// With min 100 and max 500, volumes 50 and 500 are dropped and 499 is kept.
			if (trade.CumulativeVol < _minVolume
				|| (trade.CumulativeVol >= _maxVolume && _maxVolume != 0))
			{
				return;
			}

			var newCandle = CreateCandle(trade);
			// A candle whose Open stays zero is skipped, and _currentTrade keeps its earlier
			// value.
			if (newCandle.Open != 0)
			{
				AddCandle(newCandle);
				ReplaceLastCandle(newCandle);

				_currentTrade = trade;
			}
		}
	}

	/// <inheritdoc />
	public override void OnBigTradeUpdate(BigTrade trade)
	{
		lock (_sync)
		{
			if (trade.CumulativeVol < _minVolume)
			{
				return;
			}

			if (_currentTrade != null && _currentTrade == trade)
			{
				if (trade.CumulativeVol >= _maxVolume && _maxVolume != 0)
				{
					// The last candle is captured before removal so it can be passed to
					// RaiseRemoveCandle.
					var removedCandle = OBVENOCandles.LastCandle;
					RemoveCandleAt(OBVENOCandles.Count - 1);
					RaiseRemoveCandle(removedCandle);

					_currentTrade = null;
				}
				else
				{
					var candle = CreateCandle(trade);

					RemoveLastCandle();
					AddCandle(candle);
					UpdateLastCandle(candle);

					_currentTrade = trade;
				}

				return;
			}

			AddNewTrade(trade);
		}
	}

	/// <summary>
	/// Every call starts a fresh candle and folds in all prints, so an update rebuilds the candle
	/// from the whole trade.
	/// </summary>
	private static Candle CreateCandle(BigTrade trade)
	{
		var result = new Candle(0);
		foreach (var print in trade.Prints)
		{
			result.CalculateTick(print);
		}

		return result;
	}
}
