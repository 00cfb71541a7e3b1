/*
 * History provider for replay that exposes its replay connector. It loads history for an
 * ItemSequence from an optional start time, with cancellation.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BRARIVIA.Core.DataProvider;
using Utils.Common.Logging;

internal interface IReplayHistoryProvider : ICachedHistoryMarketDataProvider, IHistoryMarketDataProvider, ILoggerSource, IDisposable
{
	IReplayDataConnector ReplayConnector { get; }

	Task LoadHistoryAsync(DateTime? p0, ItemSequence p1, CancellationToken p2);
}
