/*
 * Builds range candles from ticks: each tick either extends the last candle or closes it and opens
 * a new one, under one lock, through the base class's candle list.
 */
using OBVENO.Types;

/// <summary>
/// Построение свечей фиксированного ценового диапазона по тикам
/// </summary>
public sealed class TickCandleAggregator : CandleCreator
{
	/// <summary>
	/// Ценовой диапазон свечи
	/// </summary>
	public int PriceOffset = 4;

	/// <summary>
	/// Serializes OnTick calls on this instance, so reading the last candle and starting a new one
	/// cannot interleave.
	/// </summary>
	private readonly object _sync = new object();

	/// <summary>
	/// Инициализация
	/// </summary>
	/// <param name="priceOffset">Ценовой диапазон свечи</param>
	/// <param name="step">Шаг цены</param>
	/// <param name="feed">Инструмент</param>
	public TickCandleAggregator(int priceOffset, decimal step, InstrumentFeed feed)
		: base(step, feed)
	{
		PriceOffset = priceOffset;
	}

	/// <summary>
	/// Обработка нового тика
	/// </summary>
	/// <param name="tick">Тик</param>
	public override void OnTick(Tick tick)
	{
		lock (_sync)
		{
			if (!OBVENOCandles.HasCandles)
			{
				AddCandle(new Candle(tick.Time, 0));
				OBVENOCandles.LastCandle.High = OBVENOCandles.LastCandle.Low = OBVENOCandles.LastCandle.Close = OBVENOCandles.LastCandle.Open = tick.Price;
			}

			var candle = OBVENOCandles.LastCandle;
			var isNewDay = IsNewDay(OBVENOCandles.LastCandle.BeginTime, tick.Time);

			// A new day, or a price above the upper bound, closes the candle; for example, with
			// open 100 and offset 4, tick 105 sets close to 104 and opens a candle at 105, while
			// 104 stays in the candle.
			if (isNewDay || tick.Price > candle.Open + PriceOffset)
			{
				candle.Close = isNewDay ? candle.Close : candle.Open + PriceOffset;
				StartCandle(tick);
				return;
			}

			// A price below open minus the offset likewise caps close at that lower bound.
			if (candle.Open - PriceOffset > tick.Price)
			{
				candle.Close = candle.Open - PriceOffset;
				StartCandle(tick);
				return;
			}

			OBVENOCandles.LastCandle.CalculateTick(tick);
			UpdateLastCandle(OBVENOCandles.LastCandle);
		}
	}

	private void StartCandle(Tick tick)
	{
		AddCandle(new Candle(tick.Time, 0));
		OBVENOCandles.LastCandle.Low = OBVENOCandles.LastCandle.High = OBVENOCandles.LastCandle.Close = OBVENOCandles.LastCandle.Open = tick.Price;
		OBVENOCandles.LastCandle.CalculateTick(tick);
		ReplaceLastCandle(OBVENOCandles.LastCandle);
	}
}
