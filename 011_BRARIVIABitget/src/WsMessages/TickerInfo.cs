/*
 * Holds one ticker entry from a websocket push, mapped by Newtonsoft.Json from the JSON keys named
 * in each attribute onto the matching property. Prices, rates, volumes and decimal-place counts
 * are kept as strings, so callers must parse them; only NextSettleTime and SystemTime are numbers.
 * WsSubTickerResponse deserializes an array of these from its data key.
 */
namespace BRARIVIA.Bitget.WsMessages;

using Newtonsoft.Json;

public class TickerInfo
{
	private string _instId;

	/// <summary>
	/// Kept as the raw JSON text, so no rounding happens while deserializing; parsing it with the
	/// current culture can misread the decimal point on systems that use a comma.
	/// </summary>
	private string _last;

	private string _bestAsk;

	private string _bestBid;

	private string _high24H;

	private string _low24H;

	private string _priceChangePercent;

	private string _capitalRate;

	/// <summary>
	/// Stays 0 when the key is absent, which cannot be told apart from a real zero.
	/// </summary>
	private long _nextSettleTime;

	private long _systemTime;

	private string _markPrice;

	private string _indexPrice;

	private string _holding;

	private string _baseVolume;

	private string _quoteVolume;

	[JsonProperty("instId")]
	public string InstId
	{
		get
		{
			return _instId;
		}
		set
		{
			_instId = value;
		}
	}

	[JsonProperty("last")]
	public string Last
	{
		get
		{
			return _last;
		}
		set
		{
			_last = value;
		}
	}

	[JsonProperty("bestAsk")]
	public string BestAsk
	{
		get
		{
			return _bestAsk;
		}
		set
		{
			_bestAsk = value;
		}
	}

	[JsonProperty("bestBid")]
	public string BestBid
	{
		get
		{
			return _bestBid;
		}
		set
		{
			_bestBid = value;
		}
	}

	/// <summary>
	/// The JSON key is lowercase "high24h" while the property ends in a capital H; the attribute,
	/// not the property name, decides the mapping.
	/// </summary>
	[JsonProperty("high24h")]
	public string High24H
	{
		get
		{
			return _high24H;
		}
		set
		{
			_high24H = value;
		}
	}

	[JsonProperty("low24h")]
	public string Low24H
	{
		get
		{
			return _low24H;
		}
		set
		{
			_low24H = value;
		}
	}

	[JsonProperty("priceChangePercent")]
	public string PriceChangePercent
	{
		get
		{
			return _priceChangePercent;
		}
		set
		{
			_priceChangePercent = value;
		}
	}

	[JsonProperty("capitalRate")]
	public string CapitalRate
	{
		get
		{
			return _capitalRate;
		}
		set
		{
			_capitalRate = value;
		}
	}

	/// <summary>
	/// A long, unlike the string fields around it, so a missing key reads as 0 rather than null.
	/// </summary>
	[JsonProperty("nextSettleTime")]
	public long NextSettleTime
	{
		get
		{
			return _nextSettleTime;
		}
		set
		{
			_nextSettleTime = value;
		}
	}

	[JsonProperty("systemTime")]
	public long SystemTime
	{
		get
		{
			return _systemTime;
		}
		set
		{
			_systemTime = value;
		}
	}

	[JsonProperty("markPrice")]
	public string MarkPrice
	{
		get
		{
			return _markPrice;
		}
		set
		{
			_markPrice = value;
		}
	}

	[JsonProperty("indexPrice")]
	public string IndexPrice
	{
		get
		{
			return _indexPrice;
		}
		set
		{
			_indexPrice = value;
		}
	}

	[JsonProperty("holding")]
	public string Holding
	{
		get
		{
			return _holding;
		}
		set
		{
			_holding = value;
		}
	}

	[JsonProperty("baseVolume")]
	public string BaseVolume
	{
		get
		{
			return _baseVolume;
		}
		set
		{
			_baseVolume = value;
		}
	}

	[JsonProperty("quoteVolume")]
	public string QuoteVolume
	{
		get
		{
			return _quoteVolume;
		}
		set
		{
			_quoteVolume = value;
		}
	}

	/// <summary>Decimal places of the price.</summary>
	[JsonProperty("pricePlace")]
	public string PricePlace { get; set; }

	/// <summary>Decimal places of the size.</summary>
	[JsonProperty("volumePlace")]
	public string VolumePlace { get; set; }
}
