/*
 * Describes one news source: an identifier, display name, address and an on/off flag. Without a
 * constructor, IsEnabled starts false and the strings start null.
 */
using System;

namespace BRARIVIA.Platform.Settings.Common;

public class NewsFeedSettings
{
	private Guid _id;

	private string _name;

	private string _url;

	private bool _isEnabled;

	public Guid Id
	{
		get
		{
			return _id;
		}
		set
		{
			_id = value;
		}
	}

	public string Name
	{
		get
		{
			return _name;
		}
		set
		{
			_name = value;
		}
	}

	public string Url
	{
		get
		{
			return _url;
		}
		set
		{
			_url = value;
		}
	}

	public bool IsEnabled
	{
		get
		{
			return _isEnabled;
		}
		set
		{
			_isEnabled = value;
		}
	}
}
