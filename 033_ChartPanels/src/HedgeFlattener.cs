/*
 * Works out how many whole units of a multi-leg spread the current leg positions can form, and
 * turns that into one position on this spread security. It first gets a candidate multiple for
 * each leg by dividing that leg's volume by its signed order quantity. It then keeps only the
 * candidates that every leg can cover, and picks the one with the largest absolute value. Example:
 * legs buy 1 A and sell 2 B, with positions A=3 and B=-5, give candidates 3 and 2. The value 3
 * fails because B would need -6, so the volume is 2.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVENO.DataFeedsCore;
using BRARIVIA.Docking.Extensions;

internal sealed class HedgeFlattener : Security
{
	public SpreadSeries positionBook;

	public List<Security> securities = new List<Security>();

	public Position ComputeFlatPosition(List<Position> d)
	{
		// Zero is seeded as a candidate, but any non-empty leg list rejects it later, because a
		// zero requirement meets neither the positive test nor the negative test.
		List<decimal> ratios = new List<decimal> { 0m };
		OrderSpecCollection specs = positionBook.GetDepth();
		Dictionary<InstrumentFeed, Security> feeds = new Dictionary<InstrumentFeed, Security>();
		IDataFeedHost securityResolver = this.Resolve<IDataFeedHost>();
		foreach (Position position in d)
		{
			if (position.Security.Code == null)
			{
				continue;
			}
			decimal ratio = 0m;
			InstrumentFeed feed = securityResolver.GetFeed(position.Security);
			if (feed == null)
			{
				continue;
			}
			if (!feeds.ContainsKey(feed))
			{
				feeds.Add(feed, position.Security);
			}
			foreach (OrderTemplate order in specs.GetOrderSpecs())
			{
				if (order.Instrument != feed)
				{
					continue;
				}
				// Buy legs count as positive quantities and sell legs as negative, so a candidate
				// is negative when the position points the opposite way from the spread.
				int signedQuantity = order.Quantity * ((order.Direction == OrderDirections.Buy) ? 1 : (-1));
				if (position.Volume > 0m && position.Volume >= (decimal)signedQuantity)
				{
					ratio = Math.Truncate(position.Volume / (decimal)signedQuantity);
				}
				if (position.Volume < 0m && position.Volume <= (decimal)signedQuantity)
				{
					ratio = Math.Truncate(position.Volume / (decimal)signedQuantity);
				}
				break;
			}
			if (!ratios.Contains(ratio))
			{
				ratios.Add(ratio);
			}
		}
		List<decimal> validRatios = new List<decimal>();
		foreach (decimal ratio in ratios)
		{
			bool rejected = false;
			foreach (OrderTemplate order in specs.GetOrderSpecs())
			{
				decimal required = ratio * (decimal)order.Quantity * (decimal)((order.Direction == OrderDirections.Buy) ? 1 : (-1));
				// Only the first position whose feed matches the leg is used. A leg with no
				// position rejects the candidate.
				Position match = d.FirstOrDefault((Position s) => s.Security.Code != null && securityResolver.GetFeed(s.Security) == order.Instrument);
				if (match == null)
				{
					rejected = true;
					break;
				}
				// A candidate passes a leg only when the position's volume is at least as large as
				// the requirement in the same direction.
				if ((!(required > 0m) || !(match.Volume >= required)) && (!(required < 0m) || !(match.Volume <= required)))
				{
					rejected = true;
					break;
				}
			}
			if (!rejected)
			{
				validRatios.Add(ratio);
			}
		}
		decimal bestRatio = 0m;
		foreach (decimal ratio in validRatios)
		{
			if (Math.Abs(ratio) > Math.Abs(bestRatio))
			{
				bestRatio = ratio;
			}
		}
		Position result = new Position
		{
			Security = this
		};
		if (bestRatio == 0m)
		{
			return result;
		}
		decimal averagePrice = 0m;
		decimal unrealizedPnL = 0m;
		foreach (OrderTemplate order in specs.GetOrderSpecs())
		{
			Position match = d.FirstOrDefault((Position s) => s.Security.Code != null && securityResolver.GetFeed(s.Security) == order.Instrument);
			if (match != null)
			{
				if (match.Volume != 0m)
				{
					// The leg's PnL is scaled to the share of its volume taken up by the chosen
					// multiple, e.g. 2×2/5 of B's PnL.
					unrealizedPnL += Math.Abs(bestRatio) * (decimal)order.Quantity * match.UnrealizedPnL / Math.Abs(match.Volume);
				}
				// The multiplier is kept as a decimal when weighting, so any fractional
				// part stays in the price.
				decimal weight = (decimal)order.Quantity * Convert.ToDecimal(order.Multiplier) * ((order.Direction == OrderDirections.Buy) ? 1 : (-1));
				// Average price is the signed, multiplier-weighted sum of the leg prices for one
				// spread unit and is not scaled by bestRatio.
				averagePrice += (decimal)weight * match.AveragePrice;
			}
		}
		result.Volume = bestRatio;
		result.UnrealizedPnL = unrealizedPnL;
		result.AveragePrice = averagePrice;
		return result;
	}
}
