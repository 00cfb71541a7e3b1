/*
 * Replays stored market data for a set of contracts at an adjustable speed and passes every entity
 * to a message callback. LoadAsync builds one history request per configured contract and
 * subscription that appears in the load set and suits the chosen data type, sends them to the
 * provider, and completes once each request has delivered its first batch; candle batches are
 * turned into trades first. StartAsync then runs a background thread that merges all loaded
 * sources in time order and writes entities before From straight through. At the first entity at
 * or after From it waits until StepAsync releases it, then paces output against a stopwatch scaled
 * by Speed. PauseAsync and ResumeAsync toggle a gate the worker checks before each entity, and
 * progress and state changes go out through the same callback as the data.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OBVENO.DataFeedsCore;
using BRARIVIA.Core.Candles;
using BRARIVIA.Core.DataProvider;
using BRARIVIA.Core.DataProvider.Requests;
using BRARIVIA.Core.Models;
using BRARIVIA.Platform.DataFeedManager.Replay;
using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Logging;
using Trade = BRARIVIA.Core.Models.Trade;

internal sealed class ReplayDataFeed : BaseLoggerSource
{
    private readonly IHistoryMarketDataProvider m_dataProvider;

    private readonly IIdGenerator               m_idGenerator;

    /// <summary>
    /// Configured pairs of contract and subscription type, filled by AddSubscription; DataSubscribe
    /// builds requests only for pairs whose contract is in the load set.
    /// </summary>
    private readonly HashSet<(
        Contract         Contract,
        SubscriptionType Subscription)>                                          m_contracts     = new();

    /// <summary>
    /// One entry per request of the current load, cleared at the start of each LoadAsync; the
    /// worker later replays each entry's Items.
    /// </summary>
    private readonly Dictionary<MarketDataRequest, RequestState> m_requests = new();

    /// <summary>
    /// Checked by the worker before each entity; held by PauseAsync and released by ResumeAsync.
    /// </summary>
    private readonly PauseGate m_pauseGate                                      = new();

    /// <summary>
    /// Held in LoadInitData so the worker stops at the start of the replay window until StepAsync
    /// releases it.
    /// </summary>
    private readonly PauseGate m_stepGate                                       = new();

    private readonly TradeGenerator m_tradeGenerator                            = new();

    /// <summary>
    /// Single output sink for replayed entities, progress steps and state changes, called from the
    /// provider's event handlers and from the worker thread.
    /// </summary>
    private readonly Action<IEntity> m_writeMessage;

    /// <summary>
    /// Non-null while a load is running; a second LoadAsync throws until OnNewMarketData resolves
    /// it and clears it.
    /// </summary>
    private TaskCompletionSource<ItemSet>? m_loadingCompletionSource;

    private CancellationToken m_loadingCancellationToken;

    /// <summary>
    /// Completed by the worker thread when it finishes, so both StartAsync and StepAsync hand out
    /// its task.
    /// </summary>
    private TaskCompletionSource<object>? m_workCompletionSource;

    private CancellationToken m_workCancellationToken;

    private CancellationTokenSource?         m_cts;

    private Thread?                          m_workThread;

    /// <summary>
    /// Stopwatch timestamp of the previous paced step; zero means no step has been timed yet.
    /// </summary>
    private long m_stopWatch;

    /// <summary>
    /// Data time of the previous paced step; DateTime.MinValue means pacing has not started.
    /// </summary>
    private DateTime m_lastStepData;

    /// <summary>
    /// Latest entity time written during the paced phase; only moves forward.
    /// </summary>
    private DateTime m_lastData;

    private double m_speed = 100;

    private ReplayMarketDataTypes m_marketDataType;

    private DateTime m_from = new DateTime(2022, 08, 18);

    private DateTime m_to = new DateTime(2022, 08, 18);

    public ReplayDataFeed(IHistoryMarketDataProvider dataProvider, IIdGenerator idGenerator, Action<IEntity> writeMessage)
    {
	if(dataProvider is null) throw new ArgumentNullException(nameof(dataProvider));
	if(idGenerator is null) throw new ArgumentNullException(nameof(idGenerator));
	if(writeMessage is null) throw new ArgumentNullException(nameof(writeMessage));

	m_dataProvider = dataProvider;
	m_idGenerator  = idGenerator;
	m_writeMessage = writeMessage;

	// The depth handler is a lambda, so it cannot be unsubscribed later by reference.
	m_dataProvider.ProgressChanged += OnProgressChanged;
	m_dataProvider.NewTrades += OnNewTrades;
	m_dataProvider.NewMarketDepths += (request, depths) => OnNewMarketData(request, depths);
	m_dataProvider.NewCandles += OnNewCandles;

	LoggerName = "ReplayManager";
    }


    /// <summary>
    /// Returns default until the worker writes its first paced entity, because StartAsync resets
    /// it.
    /// </summary>
    public DateTime GetCurrentTime()
    {
	return m_lastData;
    }

    private void SetLastData(DateTime value)
    {
	m_lastData = value;
    }

    public ReplayMarketDataTypes MarketDataType
    {
	get => m_marketDataType;
	set => m_marketDataType = value;
    }

    public double Speed
    {
	get => m_speed;
	// Values at or below zero become 0.1 and values above 1000 become 1000, so for example -5 is
	// stored as 0.1 and 5000 as 1000; a change is read by a long Sleep, which then stops early.
	set
	{
	    if(Math.Abs(m_speed - value) < double.Epsilon)
		return;

	    if(value <= 0) value      = 0.1;

	    if(value > 1000) value    = 1000;

	    m_speed                   = value;
	}
    }

    public DateTime From
    {
	get => m_from;
	set => m_from                 = value;
    }

    public DateTime To
    {
	get => m_to;
	set => m_to                   = value;
    }

    public void AddSubscription(Contract contract, SubscriptionType subscription)
    {
	if(contract is null)
	    throw new ArgumentNullException(nameof(contract));

	m_contracts.Add((contract, subscription));
    }

    public void RemoveSubscription(Contract contract, SubscriptionType subscription)
    {
	if(contract is null) throw new ArgumentNullException(nameof(contract));
	var item = (contract, subscription);

	// A pair that was never added only gets a warning, not an exception.
	if(!m_contracts.Remove(item))
	    this.LogWarn("Попытка удалить инструмент {Instrument} из настроек воспроизведения не увенчалась успехом",
		contract, subscription);
    }

    public async Task StartAsync(CancellationToken cancellationToken)
    {
	// A running replay is cancelled and awaited first, and its cancellation is swallowed, so a
	// restart never overlaps two worker threads.
	if(m_cts is not null && m_workCompletionSource is not null)
	{
	    var prevWorkTask = m_workCompletionSource.Task;
	    m_cts.Cancel();
	    this.LogInfo("Остановка текущего воспроизведения");

	    try
	    {
		await prevWorkTask;
	    }
	    catch(OperationCanceledException)
	    {
	    }
	}

	try
	{
	    this.LogInfo("Запуск воспроизведения с {From:yyyy-MM-dd}. Тип маркет-дата данных: {MarketDataType}", From, MarketDataType);

	    // Linked to the caller's token so that either the caller or a later restart can stop the
	    // worker.
	    m_cts                   = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
	    m_workCompletionSource  = new TaskCompletionSource<object>();
	    m_workCancellationToken = m_cts.Token;

	    // Clock and pacing state are reset so DoStep treats the first paced entity as the start of
	    // real time.
	    SetLastData(default);
	    m_stopWatch     = 0;
	    m_lastStepData  = default;

	    ReportState(ReplayStates.Initializing);

	    var workTask = m_workCompletionSource.Task;
	    StartWorkerThread();

	    // Completes only when the worker thread ends, not when the replay reaches From; the
	    // worker's finally clears these fields and sets the result.
	    await workTask;
	}
	catch
	{
	    m_cts                   = null;
	    m_workCompletionSource  = null;
	    m_workCancellationToken = default;
	    throw;
	}
    }

    /// <summary>
    /// Releases the worker from its wait at From; the returned task is the whole replay's task, so
    /// it completes when playback ends.
    /// </summary>
    public Task StepAsync(CancellationToken cancellationToken)
    {
	if(m_workCompletionSource is null)
	    throw new InvalidOperationException("Для запуска паузы необходимо сначала запустить процесс воспроизведения");

	try
	{
	    this.LogInfo("Время: [{From:yyyy-MM-dd}] - [{To:yyyy-MM-dd}]. Тип маркет-дата данных: {MarketDataType}. Продолжение воспроизведения",
		From, To, MarketDataType);
	    var workTask = m_workCompletionSource.Task;
	    // The step's token is linked on top of the current work token, so cancelling either one
	    // stops the worker and makes the finished task cancelled.
	    m_workCancellationToken = CancellationTokenSource.CreateLinkedTokenSource(m_workCancellationToken, cancellationToken).Token;
	    m_stepGate.Release();
	    return workTask;
	}
	catch
	{
	    m_workCompletionSource   = null;
	    m_workCancellationToken  = default;
	    throw;
	}
    }

    public Task PauseAsync()
    {
	if(m_workCompletionSource is null)
	    throw new InvalidOperationException("Для запуска паузы необходимо сначала запустить процесс воспроизведения");
	// Hold throws if an earlier pause or resume has not yet been picked up by the worker.
	return m_pauseGate.Hold();
    }

    public Task ResumeAsync()
    {
	if(m_workCompletionSource is null)
	    throw new InvalidOperationException("Для запуска паузы необходимо сначала запустить процесс воспроизведения");
	// Returns an already completed task when no pause is held.
	return m_pauseGate.Release();
    }

    public Task<ItemSet> LoadAsync(ItemSequence subscriptions, CancellationToken cancellationToken)
    {
	if(m_loadingCompletionSource is not null)
	    throw new InvalidOperationException("Ожидание загрузки маркет-дата данных ранее было запущено");

	if(!subscriptions.GetItems().Any())
	    throw new ArgumentException("Не определено подписок для загрузки");

	if(From > To)
	    throw new ArgumentException($"Дата начала {From:yyyy-MM-dd} должна быть больше даты завершения {To:yyyy-MM-dd}");

	try
	{
	    this.LogInfo(
		"Время: [{From:yyyy-MM-dd}] - [{To:yyyy-MM-dd}]. Тип маркет-дата данных: {MarketDataType}. Ожидание загрузки маркет-дата данных",
		From, To, MarketDataType);
	    // The completion source is set before requests go out, because a provider that answers
	    // synchronously resolves it from OnNewMarketData.
	    m_loadingCompletionSource = new TaskCompletionSource<ItemSet>();
	    m_loadingCancellationToken = cancellationToken;
	    var loadingTask = m_loadingCompletionSource.Task;
	    DataSubscribe(subscriptions, cancellationToken);
	    return loadingTask;
	}
	catch
	{
	    m_loadingCompletionSource  = null;
	    m_loadingCancellationToken = default;
	    throw;
	}
    }

    /// <summary>
    /// Turns the provider's position in the request window into a whole percentage, e.g. window
    /// 09:00 to 19:00 and tillTime 14:00 gives 5 h of 10 h, i.e. 50; negative values and unchanged
    /// percentages are dropped.
    /// </summary>
    private void OnProgressChanged(MarketDataRequest request, DateTime tillTime)
    {
	if(!m_requests.TryGetValue(request, out var progress))
	    return;
	var fromTicks  = request.From.Ticks;
	var toTicks    = request.To.Ticks;
	var percentage = (int)((tillTime.Ticks - fromTicks) * 100 / (toTicks - fromTicks));

	if(percentage < 0)
	    return;

	if(progress.Progress == percentage)
	    return;

	progress.Progress = percentage;

	ReportLoadingDataProgress();
    }

    private void OnNewTrades(MarketDataRequest request, IEnumerable<Trade> trades)
    {
	OnNewMarketData(request, trades);
    }

    private void OnNewCandles(MarketDataRequest request, IEnumerable<VolumeCandle> candles)
    {
	var trades = m_tradeGenerator.GenerateTrades(candles);
	OnNewMarketData(request, trades);
    }

    /// <summary>
    /// The first batch for a request completes it; later batches for the same request are ignored,
    /// so each source is exactly what arrived first.
    /// </summary>
    private void OnNewMarketData(MarketDataRequest request, IEnumerable<IEntity> marketDataEntities)
    {
	if(!m_requests.TryGetValue(request, out var progress) || progress.IsComplete())
	    return;
	progress.MarkComplete(true);
	progress.Progress = 100;
	progress.Items    = marketDataEntities;

	// The loading task resolves only after every request has completed; until then each batch just
	// reports the averaged progress.
	var isDownloadedAll = m_requests.Values.All(el => el.IsComplete());

	if(isDownloadedAll) //Все данные загружены
	{
	    // A cancelled token cancels the loading task, but only at this point, after all requests
	    // have answered.
	    if(!m_loadingCancellationToken.IsCancellationRequested)
	    {
		this.LogInfo("Загрузка маркет-дата данных закончена");

		ReportLoadingDataProgress(ReplaySteps.LoadingData, 100);
		var items = CreateLoadingCompletedResult();
		m_loadingCompletionSource!.SetResult(items);
	    }
	    else
	    {
		this.LogInfo("Загрузка маркет-дата данных была отменена");
		m_loadingCompletionSource!.SetCanceled();
	    }
	    // Clearing the source here allows the next LoadAsync call.
	    m_loadingCompletionSource  = null;
	    m_loadingCancellationToken = default;
	}
	else ReportLoadingDataProgress();
    }

    private ItemSet CreateLoadingCompletedResult()
    {
	// Groups requests by contract and describes each one by subscription type, window and whether
	// data came back.
	var items = m_requests.GroupBy(kv => kv.Key.Contract)
			      .Select(group =>
				  new ContractRecord(group.Key, group.Select(kv =>
				  {
				      var request = kv.Key;
				      var data    = kv.Value.Items;

				      var subscriptionEntity = request switch
					  {
					      TradesRequest            => SubscriptionType.Trades,
					      MarketDepthsRequest      => SubscriptionType.MarketDepth,
					      CandlesMarketDataRequest => SubscriptionType.Candles,
					      _                        => throw new ArgumentOutOfRangeException(nameof(request), request.GetTypeName(), null)
					  };

				      return new SubscriptionPeriod(subscriptionEntity,
					  request.From, request.To, data is not IEntity[] { Length: 0 });
				  }).ToArray()))
			      .ToArray();

	return new ItemSet(items);
    }

    private void DataSubscribe(ItemSequence subscriptions, CancellationToken cancellationToken)
    {
	// Requests from a previous load are dropped, so replay always uses the latest load only.
	m_requests.Clear();

	var instruments = subscriptions.GetItems().Select(el => el.Contract).ToSet();
	var subscribesByInstrument = m_contracts;

	foreach(var (contract, type) in subscribesByInstrument)
	{
	    if(!instruments.Contains(contract))
	    {
		this.LogDebug("В данных загрузки маркет-дата у инструмента {Instrument} отсутствует подписка на обновления и он пропущен", contract);
		continue;
	    }

	    // Trade subscriptions map to trade requests or, in candle mode, to one-period volume
	    // candles that OnNewCandles turns into trades; depth subscriptions are requested only in
	    // TradesAndDepths mode, and every other pair yields no request.
	    MarketDataRequest? request = type switch
		{
		    SubscriptionType.Trade => MarketDataType switch
		    {
			ReplayMarketDataTypes.TradesAndDepths or ReplayMarketDataTypes.TradesAndGeneratedBestPrices => new TradesRequest(),
			ReplayMarketDataTypes.CandlesAndGeneratedBestPrices => new CandlesMarketDataRequest()
			    { CandleType = CandleTypes.Volume, Period = 1 },
			_                               => null
		    },
		    SubscriptionType.MarketDepth =>
		    MarketDataType switch
		    {
			ReplayMarketDataTypes.TradesAndDepths => new MarketDepthsRequest(),
			_                               => null
		    },
		    _ => null
		};

	    if(request is not null)
	    {
		var exchange = contract.Instrument.Exchange;

		// The request window runs from the session start on From to the session end on To; without
		// session data it falls back to midnight of From and the end of the day of To.
		var fromTime = exchange.GetSessionWorkingTime(From, true);

		var toTime = exchange.GetSessionWorkingTime(To, true);

		request.RequestId         = m_idGenerator.GetLong();
		request.Contract          = contract;
		request.From              = fromTime?.Item1 ?? From.Date;
		request.To                = toTime?.Item2 ?? To.ToEndDayTime();
		request.CancellationToken = cancellationToken;

		m_requests.Add(request, new RequestState(request));
	    }
	}

	// Throws when no configured pair matches the load set, and LoadAsync then clears its
	// completion source.
	if(m_requests.Count == 0)
	    throw new ArgumentException("Не найдены подписки на обновления ни по одному инструменту");

	ReportLoadingDataProgress(ReplaySteps.LoadingData, 0);
	// Requests are sent only after all are registered, so a provider that replies synchronously
	// cannot make the all-complete check pass with only part of the set present.
	foreach (var request in m_requests.Keys.ToArray())
	{
	    m_dataProvider.RequestMarketData(request);
	}
    }

    private void StartWorkerThread()
    {
	// A background thread lets the process exit even while a replay is sleeping or waiting on a
	// gate.
	m_workThread = new Thread(StartWorkerThreadCore)
	{
	    Name         = "Replay Manager Worker",
	    IsBackground = true
	};
	m_workThread.Start();
    }

    private void StartWorkerThreadCore()
    {
	Exception? error = null;

	try
	{
	    Work();
	}
	catch(Exception exc)
	{
	    error = exc;
	    this.LogError("Работа менеджера повторения истории прервана", exc, true);
	}
	finally
	{
	    // The field values are copied before they are cleared, so a StartAsync that begins during
	    // completion sees empty fields while this run is still finished with its own source.
	    ReportState(ReplayStates.Stopped);

	    var completionSource = m_workCompletionSource;
	    var cancellationToken = m_workCancellationToken;

	    m_cts                = null;
	    m_workCompletionSource = null;
	    m_workCancellationToken = default;

	    // The token read here is the one StepAsync may have linked with a step's token, so either
	    // token decides between cancelled and finished.
	    if(!cancellationToken.IsCancellationRequested)
	    {
		if(error is null)
		    completionSource!.SetResult(null!);
		else
		    completionSource!.SetException(error);
	    }
	    else
		completionSource!.SetCanceled(cancellationToken);

	}
    }

    private void Work()
    {
	this.LogInfo("Начало работы менеджера повторения истории");

	ReportLoadingDataProgress(ReplaySteps.ProcessingData, 0);

	// Percentage is measured over From to To, e.g. From 00:00 and To 10:00 with an entity at 02:30
	// gives 25.
	long fromTicks  = From.Ticks;
	var toTicks     = To.Ticks - fromTicks;
	var percentage  = 0;
	var canProgress = false;

	var sources = m_requests.Values.Select(el => el.Items!);

	// Pause callbacks report Paused and Started states with the gate's completion source.
	m_pauseGate.BeforePause = OnPaused;
	m_pauseGate.AfterResume = OnStarted;

	foreach(var entity in ReadMarketData(sources))
	{
	    var time            = EntityExtensions.GetEntityTime(entity);

	    // Data after To ends the replay; if From was never reached, LoadInitData still runs so the
	    // caller sees Initialized and the wait for a step before stopping.
	    if(time > To)
	    {
		if(canProgress)
		    break;

		LoadInitData();

		break;
	    }

	    m_pauseGate.WaitIfHeld(m_workCancellationToken);

	    if(m_workCancellationToken.IsCancellationRequested)
		break;

	    // Entities before From are written without pacing to build the initial state; the first
	    // entity at or after From triggers the wait for StepAsync and is then written itself,
	    // unpaced.
	    if(!canProgress)
	    {
		if(time >= From)
		{
		    canProgress           = true;

		    if(LoadInitData()) break;
		}
	    }
	    else
	    {
		DoStep(time, m_workCancellationToken);

		// Only forward moves update the current time and progress, and progress goes out only when
		// the whole percentage rises.
		if(time > GetCurrentTime())
		{
		    SetLastData(time);
		    var currentPercentage = (int)((time.Ticks - fromTicks) * 100 / toTicks);
		    if(currentPercentage > percentage)
			ReportLoadingDataProgress(ReplaySteps.ProcessingData, percentage = currentPercentage);
		}
	    }

	    if(LoggerHelper.GetLoggingLevel(this) == LoggingLevel.Debug)
		this.LogDebug("Найден маркет-дата объект {Entity}. Выводим его", entity);

	    m_writeMessage(entity);
	}

	ReportLoadingDataProgress(ReplaySteps.ProcessingData, 100);
	this.LogInfo("Конец работы менеджера повторения истории");
    }

    /// <summary>
    /// Merges several time-ordered sources into one stream: each source's current entity is keyed
    /// by its time, the earliest is yielded, and that source is moved on and inserted again.
    /// </summary>
    private IEnumerable<IEntity> ReadMarketData(IEnumerable<IEnumerable<IEntity>> sources)
    {
	var enumerators = sources.Select(el => el.GetEnumerator()).ToArray();
	var sorted = new SortedList<DateTime, IEnumerator<IEntity>>(new DateTimeComparer());

	try
	{
	    foreach(var enumerator in enumerators)
	    {
		AdvanceEnumerator(sorted, enumerator);
	    }

	    while(!m_workCancellationToken.IsCancellationRequested && sorted.Count > 0)
	    {
		var enumerator = sorted.Values[0];

		if(enumerator.Current is not null)
		{
		    yield return enumerator.Current;
		}

		sorted.RemoveAt(0);

		AdvanceEnumerator(sorted, enumerator);
	    }
	}
	finally
	{
	    foreach(var enumerator in enumerators)
	    {
		enumerator.Dispose();
	    }
	}
    }

    private void AdvanceEnumerator(SortedList<DateTime, IEnumerator<IEntity>> sortedList, IEnumerator<IEntity> enumerator)
    {
	if(enumerator.MoveNext())
	    sortedList.Add(EntityExtensions.GetEntityTime(enumerator.Current), enumerator);
    }


    /// <summary>
    /// Sleeps so that gaps in data time, divided by Speed, match elapsed real time. At Speed 100 a
    /// 10 s gap becomes 0.1 s; if 0.02 s has already passed since the previous step, about 0.08 s
    /// is slept.
    /// </summary>
    private void DoStep(DateTime time, CancellationToken cancellationToken)
    {
	var stopWatch = Stopwatch.GetTimestamp();
	if(m_stopWatch == 0)
	    m_stopWatch = stopWatch;
	var dataDelta = (long)((stopWatch - m_stopWatch) * (double)TimeSpan.TicksPerSecond / Stopwatch.Frequency);

	if(m_lastStepData == DateTime.MinValue)
	    m_lastStepData = time;

	// Entities older than the previous step are not paced and leave both markers unchanged.
	if(time < m_lastStepData)
	    return;

	var updateTime = TimeSpan.FromSeconds(2d * Speed);
	// Gaps longer than 2 × Speed seconds, e.g. 200 s at Speed 100, are not slept at all, so long
	// breaks in the data pass at once.
	if(time - m_lastStepData <= updateTime)
	{
	    var speed = Speed;
	    // Stopwatch timestamps are converted to TimeSpan ticks, so both deltas use 100 ns units.
	    var metaDelta = (time - m_lastStepData).Ticks / speed;

	    if(metaDelta > dataDelta)
		Sleep(metaDelta, dataDelta, speed, cancellationToken);
	}

	m_lastStepData = time;
	m_stopWatch    = stopWatch;
    }

    /// <summary>
    /// Waits under 15 ms spin on Thread.Yield against the stopwatch, waits up to 500 ms are one
    /// Thread.Sleep, and longer waits sleep in 500 ms chunks that stop early on cancellation, a
    /// speed change or a pause request.
    /// </summary>
    private void Sleep(double wantToSleep, long alreadySleeped, double speedInThread, CancellationToken cancellationToken)
    {
	var delta        = (long)(wantToSleep - alreadySleeped);
	var minimum      = TimeSpan.FromMilliseconds(15).Ticks;
	var limitTime    = TimeSpan.FromMilliseconds(500);
	var limit        = limitTime.Ticks;

	if(delta <= minimum)
	{
	    while(!cancellationToken.IsCancellationRequested)
	    {
		var currentDelta = (Stopwatch.GetTimestamp() - m_stopWatch) * (double)TimeSpan.TicksPerSecond / Stopwatch.Frequency;
		if(wantToSleep <= currentDelta)
		    return;

		Thread.Yield();
	    }

	    return;
	}

	if(delta <= limit)
	{
	    Thread.Sleep(TimeSpan.FromTicks(delta));
	    return;
	}

	while(delta > 0 && !cancellationToken.IsCancellationRequested)
	{
	    if(Math.Abs(Speed - speedInThread) > double.Epsilon || m_pauseGate.IsHeld())
		return;

	    var newDelta = delta - limit;
	    Thread.Sleep(newDelta > minimum ? limitTime : TimeSpan.FromTicks(delta));
	    delta = newDelta;
	}
    }

    private void ReportLoadingDataProgress()
    {
	// Each request's progress is divided by the count before summing, with integer division: three
	// requests at 50 each give 16 + 16 + 16 = 48.
	var count = m_requests.Count;

	var percentage = m_requests.Values.Sum(el => el.Progress / count);

	ReportLoadingDataProgress(ReplaySteps.LoadingData, percentage);
    }

    private void ReportLoadingDataProgress(ReplaySteps step, int percentage)
    {
	m_writeMessage(new ReplayStepEntity(step, percentage));
    }

    private void ReportState(ReplayStates state, TaskCompletionSource<object>? completionSource = null)
    {
	m_writeMessage(new ReplayStateEntity(state, completionSource));
    }

    private void OnStarted(TaskCompletionSource<object>? completionSource)
    {
	ReportState(ReplayStates.Started, completionSource);
    }

    private void OnPaused(TaskCompletionSource<object>? completionSource)
    {
	ReportState(ReplayStates.Paused, completionSource);
    }

    /// <summary>
    /// Reports Initialized, then blocks the worker until StepAsync releases the step gate; returns
    /// true when the work token was cancelled while waiting, telling Work to stop.
    /// </summary>
    private bool LoadInitData()
    {
	ReportState(ReplayStates.Initialized);
	m_stepGate.Hold();
	m_stepGate.WaitIfHeld(m_workCancellationToken);

	if(m_workCancellationToken.IsCancellationRequested)
	    return true;
	ReportState(ReplayStates.Started);
	return false;
    }

    /// <summary>
    /// One-shot gate between a controlling caller and the worker thread. Hold or Release creates a
    /// completion source that the worker hands to the BeforePause or AfterResume callback and then
    /// clears; until that happens, another Hold or Release throws.
    /// </summary>
    private sealed class PauseGate
    {
	/// <summary>
	/// Starts at zero with a maximum of one, so the worker blocks until a Release signals it.
	/// </summary>
	private readonly SemaphoreSlim m_semaphore = new(0, 1);

	private TaskCompletionSource<object>? m_completionSource;

	private bool m_isHeld;

	public bool IsHeld()
	{
	    return m_isHeld;
	}

	public Action<TaskCompletionSource<object>?>? BeforePause { get; set; }

	public Action<TaskCompletionSource<object>?>? AfterResume { get; set; }

	public Task Hold()
	{
	    if(m_completionSource is not null)
		throw new InvalidOperationException("Предыдущая операция паузы ещё не завершена");

	    m_completionSource = new TaskCompletionSource<object>();
	    m_isHeld           = true;
	    return m_completionSource.Task;
	}

	public Task Release()
	{
	    if(m_completionSource is not null)
		throw new InvalidOperationException("Предыдущая операция паузы ещё не завершена");

	    if(!m_isHeld)
		return Task.CompletedTask;

	    var completionSource = m_completionSource = new TaskCompletionSource<object>();
	    m_isHeld           = false;
	    m_semaphore.Release();
	    return completionSource.Task;
	}

	public void WaitIfHeld(CancellationToken cancellationToken)
	{
	    if(!m_isHeld)
		return;

	    // The pending Hold's completion source is passed on, so the callback owns completing the
	    // caller's task.
	    BeforePause?.Invoke(m_completionSource);
	    m_completionSource = null;

	    try
	    {
		// Cancellation ends the wait without an exception, and the worker then checks the token
		// itself.
		m_semaphore.Wait(cancellationToken);
	    }
	    catch(OperationCanceledException)
	    {
	    }

	    // Gets the completion source that Release created, or null if the wait ended by
	    // cancellation.
	    AfterResume?.Invoke(m_completionSource);
	    m_completionSource = null;
	    m_isHeld           = false;
	}
    }

    private sealed class DateTimeComparer : IComparer<DateTime>
    {
	/// <inheritdoc />
	public int Compare(DateTime x, DateTime y)
	{
	    // Equal times never compare as equal, so the SortedList accepts several sources whose
	    // current entities share a timestamp; Add puts the newer one after the existing ones and
	    // RemoveAt(0) takes them in that order.
	    if(x == y)
		return 1;

	    return Comparer<DateTime>.Default.Compare(x, y);
	}
    }

    /// <summary>
    /// Per-request load state: whether the first batch arrived, the last reported percentage from 0
    /// to 100, and the entities that the worker replays.
    /// </summary>
    private sealed class RequestState
    {
	private readonly MarketDataRequest m_request;

	private          bool              m_isComplete;

	private          int               m_progress;

	private          IEnumerable<IEntity>? m_items;

	public RequestState(MarketDataRequest request)
	{
	    if(request is null)
		throw new ArgumentNullException(nameof(request));

	    m_request = request;
	}

	public MarketDataRequest GetRequest()
	{
	    return m_request;
	}

	public bool IsComplete()
	{
	    return m_isComplete;
	}

	public void MarkComplete(bool value)
	{
	    m_isComplete = value;
	}

	public int Progress
	{
	    get => m_progress;
	    set => m_progress = value;
	}

	public IEnumerable<IEntity>? Items
	{
	    get => m_items;
	    set => m_items = value;
	}
    }
}
