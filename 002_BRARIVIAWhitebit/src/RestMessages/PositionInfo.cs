/*
 * Holds one position as Json.NET reads it from a reply. Each public property is bound to the JSON
 * key in its JsonProperty attribute and stored in a private backing field. Most quantities, prices
 * and margins stay strings, so any arithmetic needs a parse first. The id is an int and both dates
 * are decimals. Keys absent from the JSON leave their property at its default, null or zero.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Whitebit.RestMessages;

public class PositionInfo
{
	private int positionId;

	private string market;

	private decimal openDate;

	private decimal modifyDate;

	private string amount;

	private string basePrice;

	private string liquidationPrice;

	private string liquidationState;

	private string leverage;

	private string pnl;

	private string pnlPercent;

	private string margin;

	private string freeMargin;

	private string funding;

	private string unrealizedFunding;

	/// <summary>
	/// An int: a JSON id beyond the Int32 range makes Json.NET fail to deserialize the whole
	/// object.
	/// </summary>
	[JsonProperty("positionId")]
	public int PositionId
	{
		get
		{
			return positionId;
		}
		set
		{
			positionId = value;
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

	/// <summary>
	/// Decimal rather than integer, so a JSON number with a fractional part still binds here, and
	/// likewise in ModifyDate.
	/// </summary>
	[JsonProperty("openDate")]
	public decimal OpenDate
	{
		get
		{
			return openDate;
		}
		set
		{
			openDate = value;
		}
	}

	[JsonProperty("modifyDate")]
	public decimal ModifyDate
	{
		get
		{
			return modifyDate;
		}
		set
		{
			modifyDate = value;
		}
	}

	/// <summary>
	/// Kept as the raw text from the JSON, like the other string fields below; nothing here parses
	/// or checks it.
	/// </summary>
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

	[JsonProperty("basePrice")]
	public string BasePrice
	{
		get
		{
			return basePrice;
		}
		set
		{
			basePrice = value;
		}
	}

	[JsonProperty("liquidationPrice")]
	public string LiquidationPrice
	{
		get
		{
			return liquidationPrice;
		}
		set
		{
			liquidationPrice = value;
		}
	}

	[JsonProperty("liquidationState")]
	public string LiquidationState
	{
		get
		{
			return liquidationState;
		}
		set
		{
			liquidationState = value;
		}
	}

	[JsonProperty("leverage")]
	public string Leverage
	{
		get
		{
			return leverage;
		}
		set
		{
			leverage = value;
		}
	}

	[JsonProperty("pnl")]
	public string Pnl
	{
		get
		{
			return pnl;
		}
		set
		{
			pnl = value;
		}
	}

	[JsonProperty("pnlPercent")]
	public string PnlPercent
	{
		get
		{
			return pnlPercent;
		}
		set
		{
			pnlPercent = value;
		}
	}

	[JsonProperty("margin")]
	public string Margin
	{
		get
		{
			return margin;
		}
		set
		{
			margin = value;
		}
	}

	[JsonProperty("freeMargin")]
	public string FreeMargin
	{
		get
		{
			return freeMargin;
		}
		set
		{
			freeMargin = value;
		}
	}

	[JsonProperty("funding")]
	public string Funding
	{
		get
		{
			return funding;
		}
		set
		{
			funding = value;
		}
	}

	[JsonProperty("unrealizedFunding")]
	public string UnrealizedFunding
	{
		get
		{
			return unrealizedFunding;
		}
		set
		{
			unrealizedFunding = value;
		}
	}
}
