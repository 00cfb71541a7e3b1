/*
 * Replay data connector contract. It exposes a replay state with change handlers, a market data
 * type, a playback speed and a From/To time window. Step handlers receive a ReplaySteps value and
 * an int. Replay starts asynchronously with a cancellation token and can be paused and continued.
 * The connector also loads history for an ItemSequence and enumerates trades, both cancellable by
 * token.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using OBVENO.DataFeedsCore;
using BRARIVIA.Platform.DataFeedManager.Replay;
using Utils.Common.Logging;

internal interface IReplayDataConnector : IDataFeedConnector, ILoggerSource
{
	ReplayStates State { get; }

	ReplayMarketDataTypes MarketDataType { get; set; }

	double Speed { get; set; }

	DateTime From { get; set; }

	DateTime To { get; set; }

	void AddStateChangedHandler(Action<ReplayStates> p0);

	void RemoveStateChangedHandler(Action<ReplayStates> p0);

	void AddStepHandler(Action<BRARIVIA.Platform.DataFeedManager.Replay.ReplaySteps, int> p0);

	void RemoveStepHandler(Action<BRARIVIA.Platform.DataFeedManager.Replay.ReplaySteps, int> p0);

	Task StartAsync(CancellationToken p0);

	Task PauseAsync();

	Task ContinueAsync();

	Task<ItemSet> LoadHistoryAsync(ItemSequence p0, CancellationToken ct);

	IEnumerable<BRARIVIA.Core.Models.Trade> GetTrades(CancellationToken ct);
}
