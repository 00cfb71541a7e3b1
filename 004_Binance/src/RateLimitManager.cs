/*
 * Paces outgoing commands against the rate limits registered for each API type and reacts to
 * rate-limit error responses. Each RateLimit becomes a RateLimitTracker that wraps a RateLimiter
 * sized to the limit's count and interval. ThrottleAsync awaits the matching trackers in list
 * order before a command goes out. A 429 response fills the queues of non-throttling trackers for
 * one interval, chosen from the gap since the previous 429, while a 418 fills every tracker of
 * that API. Throttle notices from any tracker surface through the Throttled event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using BRARIVIA.Binance;
using BRARIVIA.Binance.Rest.Common;
using BRARIVIA.Binance.Rest.Model.TradingRules;
using Utils.Common.Collections;
using Utils.Common.Network;

internal sealed class RateLimitManager
{
	/// <summary>
	/// One API can hold several trackers; adding the same limit twice yields two independent
	/// trackers.
	/// </summary>
	private readonly Dictionary<ApiTypes, List<RateLimitTracker>> m_apis = new();
	/// <summary>
	/// Time of the previous 429 and the interval chosen for it; both are shared across all API
	/// types, not kept per API.
	/// </summary>
	private DateTime? m_lastRequest;
	private LimitIntervals m_currentInterval;

	public event Action<RateLimit, int> Throttled;

	/// <summary>
	/// Removes the specified API from Rate Limiter.
	/// </summary>
	public void RemoveLimiters(ApiTypes api)
	{
		if (!m_apis.TryGetValue(api, out var limiters))
			return;

		m_apis.Remove(api);
		// Unsubscribing stops removed trackers from raising Throttled.
		foreach (var limiter in limiters)
			limiter.ThrottleRaised -= OnLimiterThrottle;
	}

	/// <summary>
	/// Adds the specified rate limiter to the collection.
	/// </summary>
	public void AddLimiter(ApiTypes api, RateLimit limit)
	{
		if (limit == null)
			throw new ArgumentNullException(nameof(limit));

		var limiter = new RateLimitTracker(limit);
		limiter.ThrottleRaised += OnLimiterThrottle;

		m_apis.GetOrAdd(api).Add(limiter);
	}
		
	/// <summary>
	/// Waits until the rate limits of the specified API allow the specified command.
	/// </summary>
	/// <param name="apiType">The API type.</param>
	/// <param name="command">The command in the API.</param>
	public async Task ThrottleAsync(ApiTypes apiType, BaseCommand command)
	{
		if (command == null)
			throw new ArgumentNullException(nameof(command));

		if (!m_apis.TryGetValue(apiType, out var limiters))
			return;

		// Trackers are awaited one after another, so the total wait is at least the longest single
		// wait.
		foreach (var limiter in limiters)
		{
			switch (limiter.GetRateLimit().RateLimitType)
			{
				case RateLimitTypes.Requests:
					await limiter.WaitAsync(command.Weight);
					break;
				// Order limits apply only to order commands; for other commands no case matches
				// and the tracker is skipped, as with any unlisted limit type.
				case RateLimitTypes.Orders when command.CommandType == CommandType.Order:
					await limiter.WaitAsync(command.Weight);
					break;
				case RateLimitTypes.RawRequests:
					// Raw request limits count every command as one, whatever its weight.
					await limiter.WaitAsync(1);
					break;
			}
		}
	}

	/// <summary>
	/// Processes the specified response and updates the Rate Limit in Rate Limiter.
	/// </summary>
	/// <param name="apiType">The API type.</param>
	/// <param name="response">The response.</param>
	public void HandleRateLimitResponse(ApiTypes apiType, ErrorResponse response)
	{
		if (response == null)
			throw new ArgumentNullException(nameof(response));

		if (!m_apis.TryGetValue(apiType, out var limiters))
			return;

		// Any code other than 429 or 418 throws, but only after the API lookup, so an unregistered
		// API returns without throwing.
		switch (response.Code)
		{
			case 429:
				FillQueue(limiters);
				break;
			case 418:
				LockBinanceApis(limiters);
				break;
			default:
				throw new ArgumentOutOfRangeException(nameof(response.Code), response.Code,
					"Binance says that the status code is not supported. Read more about that https://github.com/binance/binance-spot-api-docs/blob/master/errors.md");
		}
	}

	private void FillQueue(IEnumerable<RateLimitTracker> enumerable)
	{
		var utcNow = DateTime.UtcNow;
		// Updated before the interval is picked, so the next call measures its gap from this
		// response.
		var difference = m_lastRequest == null ? (TimeSpan?)null : utcNow - m_lastRequest.Value;
		m_lastRequest = utcNow;
		// The first 429, or a gap of three minutes or more, gives Second; a gap under one minute
		// gives Minute; a gap of one to three minutes steps up from the previous choice, Second to
		// Minute and Minute to Day, while Day falls back to Second. Example: 429s at 0s, 30s and
		// 150s give Second, Minute, then Day.
		var currentInterval = LimitIntervals.Second;
		if (difference.HasValue)
		{
			if (difference.Value >= TimeSpan.FromMinutes(1))
			{
				if (difference.Value < TimeSpan.FromMinutes(3))
				{
					switch (m_currentInterval)
					{
						case LimitIntervals.Second:
							currentInterval = LimitIntervals.Minute;
							break;
						case LimitIntervals.Minute:
							currentInterval = LimitIntervals.Day;
							break;
					}
				}
			}
			else
			{
				currentInterval = LimitIntervals.Minute;
			}
		}

		m_currentInterval = currentInterval;

		// Fill queues of the limiters for the current interval which are not throttling
		foreach (var limiter in enumerable.Where(l => l.IsThrottled() == false).Where(l => l.GetRateLimit().Interval == m_currentInterval))
			limiter.FillQueue();
	}

	/// <summary>
	/// Copies the event to a local, so a listener removed between the null check and the call
	/// cannot cause a null invocation.
	/// </summary>
	private void OnLimiterThrottle(RateLimitTracker limiter, int count)
	{
		var action = Throttled;
		if (action == null)
			return;

		action(limiter.GetRateLimit(), count);
	}

	/// <summary>
	/// Unlike FillQueue, every tracker is filled here, regardless of its interval or throttling
	/// state.
	/// </summary>
	private static void LockBinanceApis(IEnumerable<RateLimitTracker> enumerable)
	{
		// Fill queues from Rate Limiter for Binance
		foreach (var limiter in enumerable)
			limiter.FillQueue();
	}

	[SuppressMessage("ReSharper", "InconsistentlySynchronizedField")]
	private sealed class RateLimitTracker
	{
		private readonly RateLimiter m_limiter;
		private readonly RateLimit m_limit;

		[SuppressMessage("ReSharper", "InconsistentlySynchronizedField")]
		public event Action<RateLimitTracker, int> ThrottleRaised;

		public RateLimitTracker(RateLimit limit)
		{
			if (limit == null)
				throw new ArgumentNullException(nameof(limit));

			m_limit = limit;
			// Unknown intervals throw, so a bad RateLimit fails in AddLimiter before anything is
			// subscribed or registered.
			var limitTime = limit.Interval switch
			{
				LimitIntervals.Day => TimeSpan.FromDays(1),
				LimitIntervals.Minute => TimeSpan.FromMinutes(1),
				LimitIntervals.Second => TimeSpan.FromSeconds(1),
				_ => throw new ArgumentOutOfRangeException(nameof(limit.Interval), limit.Interval,
					"Unknown interval."),
			};

			// Example: a limit of 1200 per Minute gives a RateLimiter of 1200 over one minute.
			m_limiter = new(limit.Limit, limitTime);

			m_limiter.Throttle += OnLimiterThrottle;
		}

		public RateLimit GetRateLimit() => m_limit;

		public bool IsThrottled() => m_limiter.IsThrottling;

		public async Task WaitAsync(int count)
		{
			await m_limiter.WaitAsync(count);
		}

		public void FillQueue() => m_limiter.FillQueue(-1);

		private void OnLimiterThrottle(RateLimiter limiter, int count)
		{
			var action = ThrottleRaised;
			if (action == null)
				return;

			var item = this;
			action(item, count);
		}
	}
}
