/*
 * Describes one market. Json.NET can fill it from JSON through the parameterless constructor and
 * the JsonProperty names. The other constructor copies fields from a MarketInfo and, when a
 * leverage is given, stores it in Info. Info and Market are marked JsonIgnore, so neither is
 * written or read as JSON, and Market just returns Type. Fees, precisions and minimums stay
 * strings, while DecimalMaker and DecimalTaker are decimals that nothing in this class sets.
 */
using System;
using Newtonsoft.Json;

namespace BRARIVIA.Whitebit.RestMessages;

public class WhitebitInstrument
{
	/// <summary>
	/// Needed by Json.NET, which uses a public parameterless constructor and then sets each
	/// property.
	/// </summary>
	public WhitebitInstrument()
	{
	}

	/// <summary>
	/// A market of the exchange's list; a futures market carries the leverage it allows in <see cref="Info"/>.
	/// </summary>
	public WhitebitInstrument(MarketInfo market, decimal? leverage)
	{
		// Copies each value; all are strings or bools, so later changes to the MarketInfo do not
		// show here.
		name = market.Name;
		stock = market.stock;
		money = market.money;
		stockPrec = market.stockPrec;
		moneyPrec = market.moneyPrec;
		feePrec = market.feePrec;
		makerFee = market.makerFee;
		takerFee = market.takerFee;
		minAmount = market.minAmount;
		minTotal = market.minTotal;
		tradesEnabled = market.tradesEnabled;
		type = market.Type;
		isCollateral = market.isCollateral;
		// A null leverage adds no key, so readers of Info must check for the key. The value is
		// stored as a boxed decimal.
		if (leverage is not null)
			Info["leverage"] = leverage.Value;
	}

	/// <summary>What the market's list tells besides its fields.</summary>
	[JsonIgnore]
	public Dictionary<string, object> Info { get; } = new();

	/// <summary>The board the market trades on: its type.</summary>
	[JsonIgnore]
	public string Market => Type;

	private string name;

	private string stock;

	private string money;

	private string stockPrec;

	private string moneyPrec;

	private string feePrec;

	private string makerFee;

	private string takerFee;

	private string minAmount;

	private string minTotal;

	private bool tradesEnabled;

	private string type;

	private bool isCollateral;

	/// <summary>
	/// Set by neither constructor and carries no JsonProperty; it stays 0 until assigned, as does
	/// decimalTaker.
	/// </summary>
	private decimal decimalMaker;

	private decimal decimalTaker;

	[JsonProperty("name")]
	public string Name
	{
		get
		{
			return name;
		}
		set
		{
			name = value;
		}
	}

	[JsonProperty("stock")]
	public string Stock
	{
		get
		{
			return stock;
		}
		set
		{
			stock = value;
		}
	}

	[JsonProperty("money")]
	public string Money
	{
		get
		{
			return money;
		}
		set
		{
			money = value;
		}
	}

	[JsonProperty("stockPrec")]
	public string StockPrec
	{
		get
		{
			return stockPrec;
		}
		set
		{
			stockPrec = value;
		}
	}

	[JsonProperty("moneyPrec")]
	public string MoneyPrec
	{
		get
		{
			return moneyPrec;
		}
		set
		{
			moneyPrec = value;
		}
	}

	[JsonProperty("feePrec")]
	public string FeePrec
	{
		get
		{
			return feePrec;
		}
		set
		{
			feePrec = value;
		}
	}

	[JsonProperty("makerFee")]
	public string MakerFee
	{
		get
		{
			return makerFee;
		}
		set
		{
			makerFee = value;
		}
	}

	[JsonProperty("takerFee")]
	public string TakerFee
	{
		get
		{
			return takerFee;
		}
		set
		{
			takerFee = value;
		}
	}

	[JsonProperty("minAmount")]
	public string MinAmount
	{
		get
		{
			return minAmount;
		}
		set
		{
			minAmount = value;
		}
	}

	[JsonProperty("minTotal")]
	public string MinTotal
	{
		get
		{
			return minTotal;
		}
		set
		{
			minTotal = value;
		}
	}

	[JsonProperty("tradesEnabled")]
	public bool TradesEnabled
	{
		get
		{
			return tradesEnabled;
		}
		set
		{
			tradesEnabled = value;
		}
	}

	/// <summary>
	/// Market returns this same value.
	/// </summary>
	[JsonProperty("type")]
	public string Type
	{
		get
		{
			return type;
		}
		set
		{
			type = value;
		}
	}

	[JsonProperty("isCollateral")]
	public bool IsCollateral
	{
		get
		{
			return isCollateral;
		}
		set
		{
			isCollateral = value;
		}
	}

	public decimal DecimalMaker
	{
		get
		{
			return decimalMaker;
		}
		set
		{
			decimalMaker = value;
		}
	}

	public decimal DecimalTaker
	{
		get
		{
			return decimalTaker;
		}
		set
		{
			decimalTaker = value;
		}
	}
}
