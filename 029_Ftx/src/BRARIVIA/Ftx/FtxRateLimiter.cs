using System.Threading.Tasks;

namespace BRARIVIA.Ftx
{
	/// <summary>
	/// Throttles the REST requests by one tier's limits (<see cref="RateLimitInfo"/>), through the six limiters of
	/// a <see cref="RateLimitManager"/>.
	/// </summary>
	internal class FtxRateLimiter
	{
		private readonly RateLimitManager _manager;

		public FtxRateLimiter(RateLimitInfo limits)
		{
			_manager = new RateLimitManager(limits);
		}

		/// <summary>
		/// The handler hears of each limiter that makes a request wait, with the wait in milliseconds.
		/// </summary>
		public void SubscribeLimitReached(RateLimitChangedHandler handler)
		{
			_manager.Throttled += handler;
		}

		public Task WaitAsync(OperationType operationType) => _manager.WaitAsync(operationType);
	}
}
