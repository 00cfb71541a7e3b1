/*
 * Collects trades into one aggregate whose contract comes from the first trade, whose volume is
 * the running sum of trade volumes, and whose direction is fixed by the first trade added. PrevAsk
 * and PrevBid only affect direction if they are set before that first AddTrade.
 */
namespace BRARIVIA.Core.Models;

public class BigTrade : IEntity
{
	private readonly List<Trade> m_trades = [];
	private TradeDirections? m_direction;
	private EcnId m_ecn;
	private DateTime m_time;
	private MarketDepth m_prevAsk;
	private MarketDepth m_prevBid;
	private MarketDepth m_newAsk;
	private MarketDepth m_newBid;
	private decimal m_volume;

	public BigTrade()
	{
	}

	public EntityTypes EntityType => EntityTypes.BigTrade;

	public int TradesCount => m_trades.Count;

	public Contract Contract => TradesCount == 0 ? null : m_trades[0].Contract;

	public IEnumerable<Trade> Trades => m_trades;

	/// <summary>
	/// Before any trade is added this is the enum's default value.
	/// </summary>
	public TradeDirections Direction => m_direction ?? default;

	public EcnId Ecn
	{
		get => m_ecn;
		set => m_ecn = value;
	}

	public DateTime Time
	{
		get => m_time;
		set => m_time = value;
	}

	public MarketDepth PrevAsk
	{
		get => m_prevAsk;
		set => m_prevAsk = value;
	}

	public MarketDepth PrevBid
	{
		get => m_prevBid;
		set => m_prevBid = value;
	}

	public MarketDepth NewAsk
	{
		get => m_newAsk;
		set => m_newAsk = value;
	}

	public MarketDepth NewBid
	{
		get => m_newBid;
		set => m_newBid = value;
	}

	public decimal Volume => m_volume;

	private void SetVolume(decimal volume) => m_volume = volume;

	public void AddTrade(Trade trade)
	{
		if (trade == null)
		{
			throw new ArgumentNullException(nameof(trade));
		}

		m_trades.Add(trade);
		SetVolume(Volume + trade.Volume);
		UpdateDirection(trade);
	}

	private void UpdateDirection(Trade trade)
	{
		// Direction is decided once; later trades never change it.
		if (m_direction != null)
		{
			return;
		}

		m_direction = trade.Direction;
		if (m_direction != TradeDirections.Between)
		{
			return;
		}

		// A Between trade is resolved against the previous quotes: with ask 10.5 and bid 10.4, a
		// price of 10.5 gives Buy, 10.4 gives Sell and 10.45 stays Between.
		if (PrevAsk != null && trade.Price >= PrevAsk.Price)
		{
			m_direction = TradeDirections.Buy;
		}
		else if (PrevBid != null && trade.Price <= PrevBid.Price)
		{
			m_direction = TradeDirections.Sell;
		}

		// Equal ask and bid prices override the result above, so the direction stays Between.
		if (PrevAsk != null && PrevBid != null && PrevAsk.Price == PrevBid.Price)
		{
			m_direction = TradeDirections.Between;
		}
	}
}
