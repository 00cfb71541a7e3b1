using System;
using System.Collections.Generic;
using BRARIVIA.Core.Models;
using Utils.Common.Collections;

namespace BRARIVIA.Core;

/// <summary>
/// Корректировщик направлений сделок.
/// </summary>
public sealed class TradesDirectionCorrector
{
	/// <summary>
	/// Holds the last best bid and ask for each contract. This is a plain Dictionary, so calls from
	/// several threads at once need outside locking.
	/// </summary>
	private readonly Dictionary<Contract, QuoteState> _dict = new();

	#region Private methods

	/// <summary>
	/// Keeps the latest depth entry seen for each side. It starts empty, and until a side arrives
	/// that side is not used for classification.
	/// </summary>
	private sealed class QuoteState
	{
		/// <summary>
		/// Последняя лучшая цена покупки.
		/// </summary>
		private MarketDepth? _bestAskPrice;

		/// <summary>
		/// Последняя лучшая цена продажи.
		/// </summary>
		private MarketDepth? _bestBidPrice;

		/// <summary>
		/// Последняя лучшая цена покупки.
		/// </summary>
		public MarketDepth? GetAsk() => _bestAskPrice;

		/// <summary>
		/// Установить значение лучшей цены покупки.
		/// </summary>
		public void SetAsk(MarketDepth value) => _bestAskPrice = value;

		/// <summary>
		/// Последняя лучшая цена продажи.
		/// </summary>
		public MarketDepth? GetBid() => _bestBidPrice;

		/// <summary>
		/// Установить значение лучшей цены продажи.
		/// </summary>
		public void SetBid(MarketDepth value) => _bestBidPrice = value;
	}

	#endregion
	#region Process

	/// <summary>
	/// Обработать их.
	/// </summary>
	public void Process(Trade trade)
	{
		if (trade is null)
			throw new ArgumentNullException(nameof(trade));

		// нужно корректировать только простые сделки
		if (trade.Direction != TradeDirections.Between)
			return;

		var shift = _dict.GetOrAdd(trade.Contract);

		// Ask is checked first, so a price at or above the ask is a buy even if it is also at or
		// below the bid.
		if (shift.GetAsk() is not null && trade.Price >= shift.GetAsk()!.Price)
			trade.Direction = TradeDirections.Buy;
		else if (shift.GetBid() is not null && trade.Price <= shift.GetBid()!.Price)
			trade.Direction = TradeDirections.Sell;

		// по идее такого не должно быть, но мало ли
		if (shift.GetAsk() is not null &&
			shift.GetBid() is not null &&
			shift.GetAsk()!.Price == shift.GetBid()!.Price)
		{
			// A locked book with ask equal to bid overrides any Buy or Sell set above.
			trade.Direction = TradeDirections.Between;
		}
	}

	/// <summary>
	/// Обработать глубину.
	/// </summary>
	public void Process(MarketDepth depth)
	{
		if (depth is null)
			throw new ArgumentNullException(nameof(depth));

		var shift = _dict.GetOrAdd(depth.Contract);

		// Depth entries of any other type are ignored and leave the stored quotes unchanged.
		switch (depth.Type)
		{
			case MarketDataTypes.Bid:
			{
				shift.SetBid(depth);
				break;
			}
			case MarketDataTypes.Ask:
			{
				shift.SetAsk(depth);
				break;
			}
		}
	}

	#endregion
}
