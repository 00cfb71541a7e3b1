using Newtonsoft.Json;

/// <summary>
/// Submit a new order.
/// </summary>
internal sealed class OrderRequest : TypedMessage<OrderResponse>
{
	/// <summary>
	/// Initializes a new instance of the <see cref="OrderRequest"/> class.
	/// </summary>
	public OrderRequest() : base(true, "/v1/order/new", ChannelDescriptor.Post, HttpMethod.Post)
	{
		// Default required constructor values
		Exchange = "bitfinex";
	}

	/// <summary>
	/// Gets or sets the symbol.
	/// </summary>
	[JsonProperty(PropertyName = "symbol", NullValueHandling = NullValueHandling.Ignore)]
	public string? Symbol { get; set; }

	/// <summary>
	/// Gets or sets the amount.
	/// </summary>
	[JsonProperty(PropertyName = "amount", NullValueHandling = NullValueHandling.Ignore)]
	public string? Amount { get; set; }

	/// <summary>
	/// Gets or sets the price.
	/// </summary>
	[JsonProperty(PropertyName = "price", NullValueHandling = NullValueHandling.Ignore)]
	public string? Price { get; set; }

	/// <summary>
	/// Gets or sets the exchange.
	/// </summary>
	[JsonProperty(PropertyName = "exchange", NullValueHandling = NullValueHandling.Ignore)]
	public string? Exchange { get; set; }

	/// <summary>
	/// Gets or sets the order side.
	/// </summary>
	[JsonProperty(PropertyName = "side", NullValueHandling = NullValueHandling.Ignore)]
	public string? Side { get; set; }

	/// <summary>
	/// Gets or sets the order type.
	/// </summary>
	[JsonProperty(PropertyName = "type", NullValueHandling = NullValueHandling.Ignore)]
	public string? OrderType { get; set; }

	/// <summary>
	/// Gets or sets a value indicating if this is a one-cancels-other order.
	/// </summary>
	[JsonProperty(PropertyName = "ocoorder", NullValueHandling = NullValueHandling.Ignore)]
	public bool IsOcoOrder { get; set; }

	/// <summary>
	/// Gets or sets the buy price of the one-cancels-other order.
	/// </summary>
	[JsonProperty(PropertyName = "buy_price_oco", NullValueHandling = NullValueHandling.Ignore)]
	public decimal BuyPriceOco { get; set; }

	/// <summary>
	/// Gets or sets the sell price of the one-cancels-other order.
	/// </summary>
	[JsonProperty(PropertyName = "sell_price_oco", NullValueHandling = NullValueHandling.Ignore)]
	public decimal SellPriceOco { get; set; }
}
