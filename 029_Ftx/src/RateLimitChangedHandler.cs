/*
 * Delegate type, internal to this assembly, taking a RateLimiter and an int limit.
 */
using Utils.Common.Network;

internal delegate void RateLimitChangedHandler(RateLimiter rateLimiter, int limit);
