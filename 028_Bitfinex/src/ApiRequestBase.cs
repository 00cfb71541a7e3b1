using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Represents the payload for an API request.
/// </summary>
internal abstract class ApiRequestBase
{
	/// <summary>
	/// Initializes a new instance of the <see cref="ApiRequestBase"/> class.
	/// </summary>
	/// <param name="recordType">The payload record type.</param>
	/// <param name="isSigned">If true the payload object will be signed.</param>
	/// <param name="channel">The request path.</param>
	/// <param name="kind">The kind of endpoint, which selects the request prefix.</param>
	/// <param name="verb">The HTTP method to use when sending this request.</param>
	/// <exception cref="ArgumentNullException"><paramref name="recordType" /> or <paramref name="channel"/> is <see langword="null"/>.</exception>
	protected ApiRequestBase(Type recordType, bool isSigned, string channel, ChannelDescriptor kind, HttpMethod verb)
	{
		// Both checks run before any property is assigned, so a failed construction never leaves a
		// partly initialised request behind.
		if (recordType == null)
		{
			throw new ArgumentNullException(nameof(recordType));
		}

		if (channel == null)
		{
			throw new ArgumentNullException(nameof(channel));
		}

		RequestType = recordType;
		RequiresAuth = isSigned;
		Path = channel;
		Kind = kind;
		Verb = verb;
	}

	/// <summary>
	/// Gets the request endpoint.
	/// </summary>
	[JsonProperty(PropertyName = "request", NullValueHandling = NullValueHandling.Ignore)]
	public string? Request
	{
		get
		{
			// With no endpoint kind the request serialises as an empty "request" field; because
			// the value is empty, not null, NullValueHandling.Ignore still writes it.
			if (Kind == ChannelDescriptor.None)
			{
				return string.Empty;
			}

			// Only Post endpoints get the "/v2/" prefix and every other kind falls through to
			// "/v1/". A Path of "order/new" with Kind Post gives "/v2/order/new". The prefix is
			// always added, so a Path that already carries one, such as "/v1/order/multi", ends up
			// doubled.
			if (Kind == ChannelDescriptor.Post)
			{
				return "/v2/" + Path;
			}

			return "/v1/" + Path;
		}
	}

	/// <summary>
	/// Gets or sets the request nonce.
	/// </summary>
	[JsonProperty(PropertyName = "nonce", NullValueHandling = NullValueHandling.Ignore)]
	public string? Nonce { get; set; } = null;

	/// <summary>
	/// Gets the payload record type.
	/// </summary>
	[JsonIgnore]
	public Type RequestType { get; }

	/// <summary>
	/// Gets a value indicating if to sign the request payload.
	/// </summary>
	[JsonIgnore]
	public bool RequiresAuth { get; }

	/// <summary>
	/// Gets the request path.
	/// </summary>
	[JsonIgnore]
	public string Path { get; }

	/// <summary>
	/// Gets the kind of endpoint this request targets.
	/// </summary>
	[JsonIgnore]
	public ChannelDescriptor Kind { get; }

	/// <summary>
	/// Gets the HTTP method to use when sending this request.
	/// </summary>
	[JsonIgnore]
	public HttpMethod Verb { get; }

	/// <summary>
	/// Gets or sets an application defined payload.
	/// </summary>
	[JsonIgnore]
	public object? Payload { get; set; } = null;

	/// <summary>
	/// Gets an optional factory used to create the response data.
	/// </summary>
	[JsonIgnore]
	public Func<ResponseData>? ResponseFactory { get; protected set; } = null;

	/// <summary>
	/// Allows derived requests to add their own parameters.
	/// </summary>
	/// <param name="parameters">The parameters.</param>
	protected internal virtual void AddParameters(Dictionary<string, string> parameters)
	{
	}
}
