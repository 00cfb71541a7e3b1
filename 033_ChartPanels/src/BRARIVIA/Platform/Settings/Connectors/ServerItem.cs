/*
 * Describes one server entry: a string id, an optional ServerDescription id, a name, a network
 * endpoint, a default flag and a type. When Newtonsoft.Json serializes the entry, the endpoint is
 * written and read through EndPointJsonConverter.
 */
using System;
using System.Net;

namespace BRARIVIA.Platform.Settings.Connectors;

public partial class ServerItem
{
	private string? id;

	private long? serverDescriptionId;

	private string? name;

	private EndPoint? endPoint;

	private bool isDefault;

	private ServerItemTypes type;

	public string? Id
	{
		get => id;
		set => id = value;
	}

	public long? ServerDescriptionId
	{
		get => serverDescriptionId;
		set => serverDescriptionId = value;
	}

	public string? Name
	{
		get => name;
		set => name = value;
	}

	[Newtonsoft.Json.JsonConverter(typeof(EndPointJsonConverter))]
	public EndPoint? EndPoint
	{
		get => endPoint;
		set => endPoint = value;
	}

	public bool IsDefault
	{
		get => isDefault;
		set => isDefault = value;
	}

	public ServerItemTypes Type
	{
		get => type;
		set => type = value;
	}
}
