/*
 * Decides, by the contract's instrument type, whether an incoming trade is newer than the last one
 * recorded, and records it. Russian types compare trade ids; crypto compares ids, or times when
 * the id is zero; the remaining listed types accept every trade and store nothing. CanProcessTrade
 * only reads the context, so UpdateContext must follow an accepted trade or later trades are still
 * compared with the old value.
 */
using BRARIVIA.Core.Models;

namespace BRARIVIA.Core;

public static class LastTradeContextExtensions
{
	public static bool CanProcessTrade(this ILastTradeContext context, Trade trade) =>
		context.Contract.Type switch
		{
			InstrumentTypes.Unknown or InstrumentTypes.Forex => true,
			InstrumentTypes.UsFutures or InstrumentTypes.UsStocks or InstrumentTypes.EuStocks or InstrumentTypes.Indexes
				=> true,
			InstrumentTypes.RusFutures or InstrumentTypes.RusStocks or InstrumentTypes.RusCurrency or
				InstrumentTypes
					.RusPerpetualFutures => Exec(context, trade),
			InstrumentTypes.Crypto or InstrumentTypes.CryptoFutures => trade.Id == 0 ? Exec2(context, trade) : Exec(context, trade),
			_ => throw new ArgumentOutOfRangeException(nameof(context.Contract.Type), context.Contract.Type, null)
		};

	public static void UpdateContext(this ILastTradeContext context, Trade trade)
	{
		switch (context.Contract.Type)
		{
			case InstrumentTypes.RusFutures:
			case InstrumentTypes.RusStocks:
			case InstrumentTypes.RusCurrency:
			case InstrumentTypes.RusPerpetualFutures:
				context.LastId = trade.Id;
				break;
			case InstrumentTypes.Crypto:
			case InstrumentTypes.CryptoFutures:
				if (trade.Id == 0)
				{
					context.LastTime = trade.Time;
				}
				else
				{
					context.LastId = trade.Id;
				}

				break;
			case InstrumentTypes.Unknown:
			case InstrumentTypes.UsFutures:
			case InstrumentTypes.UsStocks:
			case InstrumentTypes.Forex:
			case InstrumentTypes.EuStocks:
			case InstrumentTypes.Indexes:
				break;
			default:
				throw new ArgumentOutOfRangeException(nameof(context.Contract.Type), context.Contract.Type, null);
		}
	}

	/// <summary>
	/// Equal times pass: with LastTime 10:00:00, a trade at 10:00:00 is accepted and one at
	/// 09:59:59 is rejected.
	/// </summary>
	private static bool Exec2(ILastTradeContext context, Trade trade) =>
		trade.Time < context.LastTime ? false : true;

	/// <summary>
	/// A zero id always passes; otherwise the id must be strictly greater than LastId, so with
	/// LastId 100 trade 100 is rejected and 101 accepted.
	/// </summary>
	private static bool Exec(ILastTradeContext context, Trade trade) =>
		trade.Id == 0 || (trade.Id <= context.LastId ? false : true);
}
