/*
 * Plain data holder for one product, read from or written to JSON with Newtonsoft, where each
 * property is bound to the key named in its JsonProperty attribute; the setters only store the
 * value.
 */
using Newtonsoft.Json;

internal sealed class ProductInfo
{
	private int id;

	private string publicTitle;

	private string productPublicTitle;

	private string promoDescription;

	/// <summary>
	/// Missing price keys leave these doubles at 0, so a zero price cannot be told apart from an
	/// absent one.
	/// </summary>
	private double cleanPrice;

	private double finalPrice;

	/// <summary>
	/// Absent booleans read as false.
	/// </summary>
	private bool isSwitch;

	private bool canBuy;

	/// <summary>
	/// Nullable, so an absent or null JSON value stays null rather than 0, unlike the other prices.
	/// </summary>
	private double? priceWithoutSavings;

	private string marketingId;

	private string picPath;

	private string savingText;

	[JsonProperty("id")]
	public int Id
	{
		get
		{
			return id;
		}
		set
		{
			id = value;
		}
	}

	[JsonProperty("publicTitle")]
	public string PublicTitle
	{
		get
		{
			return publicTitle;
		}
		set
		{
			publicTitle = value;
		}
	}

	[JsonProperty("productPublicTitle")]
	public string ProductPublicTitle
	{
		get
		{
			return productPublicTitle;
		}
		set
		{
			productPublicTitle = value;
		}
	}

	[JsonProperty("promoDescription")]
	public string PromoDescription
	{
		get
		{
			return promoDescription;
		}
		set
		{
			promoDescription = value;
		}
	}

	[JsonProperty("cleanPrice")]
	public double CleanPrice
	{
		get
		{
			return cleanPrice;
		}
		set
		{
			cleanPrice = value;
		}
	}

	[JsonProperty("finalPrice")]
	public double FinalPrice
	{
		get
		{
			return finalPrice;
		}
		set
		{
			finalPrice = value;
		}
	}

	[JsonProperty("isSwitch")]
	public bool IsSwitch
	{
		get
		{
			return isSwitch;
		}
		set
		{
			isSwitch = value;
		}
	}

	[JsonProperty("canBuy")]
	public bool CanBuy
	{
		get
		{
			return canBuy;
		}
		set
		{
			canBuy = value;
		}
	}

	/// <summary>
	/// This key starts with a capital letter while the rest are camelCase; serialization writes it
	/// exactly as given.
	/// </summary>
	[JsonProperty("PriceWithoutSavings")]
	public double? PriceWithoutSavings
	{
		get
		{
			return priceWithoutSavings;
		}
		set
		{
			priceWithoutSavings = value;
		}
	}

	[JsonProperty("marketingId")]
	public string MarketingId
	{
		get
		{
			return marketingId;
		}
		set
		{
			marketingId = value;
		}
	}

	[JsonProperty("picPath")]
	public string PicPath
	{
		get
		{
			return picPath;
		}
		set
		{
			picPath = value;
		}
	}

	[JsonProperty("savingText")]
	public string SavingText
	{
		get
		{
			return savingText;
		}
		set
		{
			savingText = value;
		}
	}
}
