using System;
using Newtonsoft.Json;
using BRARIVIA.Whitebit.RestMessages.Enums;

namespace BRARIVIA.Whitebit.RestMessages;

/// <summary>
/// Base for signed request bodies; the serialized JSON carries the request path, nonce and nonce
/// window flag.
/// </summary>
public class RequestBody
{
	private string requestUrl;

	/// <summary>
	/// Readonly; set once at construction from the current time in milliseconds.
	/// </summary>
	private readonly string nonce;

	private readonly bool nonceWindow;

	public RequestBody()
	{
		nonce = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();
		nonceWindow = true;
	}

	[JsonProperty("request")]
	public string RequestUrl
	{
		get
		{
			return requestUrl;
		}
		set
		{
			requestUrl = value;
		}
	}

	[JsonProperty("nonce")]
	public string Nonce => nonce;

	[JsonProperty("nonceWindow")]
	public bool NonceWindow => nonceWindow;

	/// <summary>
	/// Serializes the whole object, including fields that subclasses add.
	/// </summary>
	public string GetJson()
	{
		return JsonConvert.SerializeObject(this);
	}

	private string stringBody;

	/// <summary>The request's path, as the connector signs and sends it.</summary>
	[JsonIgnore]
	public string Request
	{
		get => RequestUrl;
		set => RequestUrl = value;
	}

	/// <summary>The body sent: the text set, else the object's JSON.</summary>
	[JsonIgnore]
	public string StringBody
	{
		get => stringBody ?? GetJson();
		set => stringBody = value;
	}

	[JsonIgnore]
	public RequestBody Body => this;

	/// <summary>The trigger price of a new order; above zero it goes as a stop order.</summary>
	[JsonIgnore]
	public decimal StopPrice { get; set; }

	[JsonIgnore]
	public OrderType Type { get; set; }
}
