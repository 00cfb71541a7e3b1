/*
 * Abstract base for reply classes. Json.NET fills code, message and errors, where errors maps each
 * key to its list of messages; absent keys leave null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BRARIVIA.Whitebit.RestMessages;

public abstract class RestResponse
{
	private string code;

	private string message;

	private Dictionary<string, string[]> errors;

	[JsonProperty("code")]
	public string Code
	{
		get
		{
			return code;
		}
		set
		{
			code = value;
		}
	}

	[JsonProperty("message")]
	public string Message
	{
		get
		{
			return message;
		}
		set
		{
			message = value;
		}
	}

	[JsonProperty("errors")]
	public Dictionary<string, string[]> Errors
	{
		get
		{
			return errors;
		}
		set
		{
			errors = value;
		}
	}
}
