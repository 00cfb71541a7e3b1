/*
 * Fetches positioning history for a ticker and date range over HTTP and deserializes the JSON into
 * HistoryData. LoadHistoryAsync runs the blocking LoadHistory on a thread-pool task, then raises
 * OnHistoryLoaded. LoadHistory polls the request once a second for up to TimeoutTries seconds, and
 * any error sets State to Failed and is logged.
 */
using Newtonsoft.Json;
using Utils.Common.Logging;

namespace OBVENO.Indicators.Other;

public class Loader
{
	private const string _loadLink = "https://cot-reports.example/Futures";

	public enum LoadState
	{
		Initialized,
		Started,
		Done,
		Failed
	}

	public LoadState State { get; private set; }

	public List<CmeFuturesView> HistoryData { get; private set; } = new List<CmeFuturesView>();

	public int TimeoutTries { get; set; } = 5;

	public event Action OnHistoryLoaded;

	public Loader()
	{
		State = LoadState.Initialized;
	}

	/// <summary>
	/// async void, so callers cannot await it. OnHistoryLoaded fires even after a failure, because
	/// LoadHistory catches its own exceptions; check State.
	/// </summary>
	public async void LoadHistoryAsync(string ticker, DateTime startDate, DateTime endDate)
	{
		try
		{
			await Task.Run(delegate
			{
				LoadHistory(ticker, startDate, endDate);
			});
			this.OnHistoryLoaded?.Invoke();
		}
		catch (Exception ex)
		{
			this.LogError("LoadHistoryAsync error", ex);
		}
	}

	private void LoadHistory(string ticker, DateTime startDate, DateTime endDate)
	{
		try
		{
			State = LoadState.Started;
			HttpClient httpClient = new HttpClient(new HttpClientHandler
			{
				ClientCertificateOptions = ClientCertificateOption.Automatic
			});
			httpClient.BaseAddress = new Uri(_loadLink);
			Task<string> stringAsync = httpClient.GetStringAsync($"?Ticker={ticker}&start={startDate:yyyy.MM.dd}&end={endDate:yyyy.MM.dd}");
			// With 5 tries the request gets about 5 s. If it is still running after that, State
			// becomes Done and HistoryData keeps its previous value.
			for (int i = 0; i < TimeoutTries; i++)
			{
				Thread.Sleep(1000);
				if (stringAsync.Status == TaskStatus.RanToCompletion)
				{
					string result = stringAsync.Result;
					HistoryData = JsonConvert.DeserializeObject<List<CmeFuturesView>>(result);
					break;
				}
				if (stringAsync.IsFaulted || stringAsync.IsCanceled)
				{
					// Rethrows the request's exception, so the catch below sets Failed.
					stringAsync.GetAwaiter().GetResult();
				}
			}
			State = LoadState.Done;
		}
		catch (Exception ex)
		{
			State = LoadState.Failed;
			this.LogError("LoadHistory error", ex);
		}
	}
}
