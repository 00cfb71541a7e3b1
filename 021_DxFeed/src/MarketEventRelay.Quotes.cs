using System;
using com.dxfeed.api.events;
using Utils.Common.Logging;

internal sealed partial class MarketEventRelay
{
	/// <summary>
	/// Обработка котировок: each quote is kept in the history that trades are matched against, then passed on.
	/// </summary>
	public void OnQuote<TB, TE>(TB msg) where TB : IDxEventBuf<TE> where TE : IDxQuote
	{
		try
		{
			foreach (var quote in msg)
			{
				_context.Add(quote);
				_listen(quote);
			}
		}
		catch (Exception ex)
		{
			LoggerHelper.LogError(this, $"[{nameof(OnQuote)}]", ex, true);
		}
	}

	/// <summary>
	/// Обработка сводных данных (open interest).
	/// </summary>
	public void OnSummary<TB, TE>(TB msg) where TB : IDxEventBuf<TE> where TE : IDxSummary
	{
		try
		{
			foreach (var summary in msg)
				_listen(summary);
		}
		catch (Exception ex)
		{
			LoggerHelper.LogError(this, $"[{nameof(OnSummary)}]", ex, true);
		}
	}
}
