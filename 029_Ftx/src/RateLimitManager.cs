/*
 * Gates requests through six RateLimiter instances: a total, a BTC/ETH and an other-markets
 * limiter, each in a plain form and a 200-millisecond form. WaitAsync awaits the total pair first
 * and then the pair matching the operation type. A Throttle event from any of the six is passed on
 * through the single Throttled event.
 */
using System;
using System.Threading.Tasks;
using BRARIVIA.Ftx;
using Utils.Common.Network;

#nullable enable
internal sealed class RateLimitManager {
  private readonly RateLimiter _secondTotalLimiter;
  private readonly RateLimiter _secondOtherLimiter;
  private readonly RateLimiter _secondBtcEthLimiter;
  private readonly RateLimiter _ms200OtherLimiter;
  private readonly RateLimiter _ms200BtcEthLimiter;
  private readonly RateLimiter _ms200TotalLimiter;

  public event RateLimitChangedHandler? Throttled;

  /// <summary>
  /// Every limiter's Throttle goes to the same forwarder, so subscribers to Throttled tell the
  /// source apart only by the limiter argument.
  /// </summary>
  public RateLimitManager(RateLimitInfo rli) {
    // These three get only a limit, cast to Decimal, and keep whatever window RateLimiter uses
    // when none is given.
    this._secondTotalLimiter = new RateLimiter((Decimal)rli.SecondTotalLimit);
    this._secondOtherLimiter = new RateLimiter((Decimal)rli.SecondOtherLimit);
    this._secondBtcEthLimiter = new RateLimiter((Decimal)rli.SecondBtcEthLimit);
    this._ms200TotalLimiter = new RateLimiter(rli.Ms200TotalLimit, TimeSpan.FromMilliseconds(200.0));
    this._ms200BtcEthLimiter = new RateLimiter(rli.Ms200BtcEthLimit, TimeSpan.FromMilliseconds(200.0));
    this._ms200OtherLimiter = new RateLimiter(rli.Ms200OtherLimit, TimeSpan.FromMilliseconds(200.0));
    this._secondTotalLimiter.Throttle += new Action<RateLimiter, int>(this.OnThrottle);
    this._secondOtherLimiter.Throttle += new Action<RateLimiter, int>(this.OnThrottle);
    this._secondBtcEthLimiter.Throttle += new Action<RateLimiter, int>(this.OnThrottle);
    this._ms200TotalLimiter.Throttle += new Action<RateLimiter, int>(this.OnThrottle);
    this._ms200BtcEthLimiter.Throttle += new Action<RateLimiter, int>(this.OnThrottle);
    this._ms200OtherLimiter.Throttle += new Action<RateLimiter, int>(this.OnThrottle);
  }

  /// <summary>
  /// Each await finishes before the next starts, so one request may be held by several limiters in
  /// turn. Any OperationType other than BtcEth or OtherMarkets matches no case and passes only the
  /// two total limits.
  /// </summary>
  public async Task WaitAsync(OperationType operationType) {
    await this._ms200TotalLimiter.WaitAsync();
    await this._secondTotalLimiter.WaitAsync();
    switch (operationType) {
      case OperationType.BtcEth:
        await this._ms200BtcEthLimiter.WaitAsync();
        await this._secondBtcEthLimiter.WaitAsync();
        break;
      case OperationType.OtherMarkets:
        await this._ms200OtherLimiter.WaitAsync();
        await this._secondOtherLimiter.WaitAsync();
        break;
    }
  }

  private void OnThrottle(RateLimiter limiter, int count) {
    // Copying the event to a local before the null check stops a concurrent unsubscribe from
    // leaving a null delegate to invoke.
    RateLimitChangedHandler? handler = this.Throttled;
    if (handler == null)
      return;
    handler(limiter, count);
  }
}
