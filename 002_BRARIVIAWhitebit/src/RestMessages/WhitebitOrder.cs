/*
 * Holds one order as Json.NET reads it from a reply. Each property is bound through JsonProperty
 * to its JSON key and backed by a private field. Prices, amounts, deal totals and fees stay
 * strings for callers to parse; the id is a long and the timestamp a decimal. Absent keys leave
 * null or zero, so an order with no activation_price has a null ActivationPrice.
 */
using System;
using Newtonsoft.Json;

namespace BRARIVIA.Whitebit.RestMessages;

public class WhitebitOrder
{
	/// <summary>
	/// A long, so ids beyond the Int32 range still bind, unlike PositionInfo's int id.
	/// </summary>
	private long orderId;

	private string clientOrderId;

	private string market;

	private string side;

	private string type;

	/// <summary>
	/// A decimal, so a timestamp with a fractional part binds whole.
	/// </summary>
	private decimal timestamp;

	private string dealMoney;

	private string dealStock;

	private string amount;

	private string takerFee;

	private string makerFee;

	private string left;

	private string dealFee;

	private string price;

	private string activationPrice;

	[JsonProperty("orderId")]
	public long OrderId
	{
		get
		{
			return orderId;
		}
		set
		{
			orderId = value;
		}
	}

	[JsonProperty("clientOrderId")]
	public string ClientOrderId
	{
		get
		{
			return clientOrderId;
		}
		set
		{
			clientOrderId = value;
		}
	}

	[JsonProperty("market")]
	public string Market
	{
		get
		{
			return market;
		}
		set
		{
			market = value;
		}
	}

	[JsonProperty("side")]
	public string Side
	{
		get
		{
			return side;
		}
		set
		{
			side = value;
		}
	}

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

	[JsonProperty("timestamp")]
	public decimal Timestamp
	{
		get
		{
			return timestamp;
		}
		set
		{
			timestamp = value;
		}
	}

	[JsonProperty("dealMoney")]
	public string DealMoney
	{
		get
		{
			return dealMoney;
		}
		set
		{
			dealMoney = value;
		}
	}

	[JsonProperty("dealStock")]
	public string DealStock
	{
		get
		{
			return dealStock;
		}
		set
		{
			dealStock = value;
		}
	}

	[JsonProperty("amount")]
	public string Amount
	{
		get
		{
			return amount;
		}
		set
		{
			amount = value;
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

	[JsonProperty("left")]
	public string Left
	{
		get
		{
			return left;
		}
		set
		{
			left = value;
		}
	}

	[JsonProperty("dealFee")]
	public string DealFee
	{
		get
		{
			return dealFee;
		}
		set
		{
			dealFee = value;
		}
	}

	[JsonProperty("price")]
	public string Price
	{
		get
		{
			return price;
		}
		set
		{
			price = value;
		}
	}

	/// <summary>
	/// Bound to the snake_case key activation_price, unlike the camelCase keys of every other
	/// property here.
	/// </summary>
	[JsonProperty("activation_price")]
	public string ActivationPrice
	{
		get
		{
			return activationPrice;
		}
		set
		{
			activationPrice = value;
		}
	}
}
