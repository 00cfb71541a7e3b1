/*
 * Builds a compact text key from a candle request's type and parameters, and checks a market data
 * request for cancellation.
 */
using System;
using BRARIVIA.Core.Candles;
using BRARIVIA.Core.DataProvider.Requests;

internal static class RequestExtensions
{
	public static string ToKeyString(this CandlesMarketDataRequest request)
	{
		// Each candle type gets its own prefix followed by the fields that define it. Types with
		// several fields join them with X, so ReversalX with Period 3 and ProveValue 2 gives
		// RVX3X2. Unlisted types throw.
		string key = request.CandleType switch
		{
			CandleTypes.TimeFrame => "TF" + request.Period, 
			CandleTypes.Tick => "T" + request.Period, 
			CandleTypes.RangeX => "RX" + request.Period, 
			CandleTypes.RangeZ => "RZ" + request.Period, 
			CandleTypes.Range => "R" + request.Period, 
			CandleTypes.Volume => "V" + request.Volume, 
			CandleTypes.Delta => "D" + request.Volume, 
			CandleTypes.ReversalX => "RVX" + request.Period + "X" + request.ProveValue, 
			CandleTypes.Seconds => "S" + request.Period, 
			CandleTypes.CalbeVan => "OF" + request.Volume, 
			CandleTypes.CumulativeTrades => "CT" + request.Period + "X" + request.Volume, 
			CandleTypes.RangeXV => "RXV" + request.Period, 
			CandleTypes.RangeUS => "RUS" + request.Period + "X" + request.TickTrend + "X" + request.TickReversal, 
			CandleTypes.BTK => "BTK" + request.Period, 
			CandleTypes.Renko => "RK" + request.Period, 
			_ => throw new ArgumentOutOfRangeException(), 
		};
		// Scaling adds a suffix: TF5 with Step 10 becomes TF5SC10X followed by the ByLower value.
		if (request.ScaleSettings.NeedScale())
		{
			key = key + "SC" + request.ScaleSettings.Step + "X" + request.ScaleSettings.ByLower;
		}
		return key;
	}

	public static bool IsCancelled(this MarketDataRequest request)
	{
		// A null request throws instead of counting as cancelled or not cancelled.
		if (request == null)
		{
			throw new ArgumentNullException("request");
		}
		return request.CancellationToken.IsCancellationRequested;
	}
}
