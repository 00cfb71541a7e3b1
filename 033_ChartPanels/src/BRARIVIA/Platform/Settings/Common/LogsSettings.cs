/*
 * Plain settings bag for a log view: a saved grid layout, a row limit, one flag per log level, a
 * retention period in days, auto-scrolling and key logging. There is no constructor, so every flag
 * starts false, both counts start at zero and the layout starts null until a loader or caller
 * assigns them. The setters store values as given with no range checks.
 */
namespace BRARIVIA.Platform.Settings.Common;

public class LogsSettings
{
	private string _gridControlStore;

	private int _maximumCount;

	/// <summary>
	/// The four level flags are independent; setting one does not change the others.
	/// </summary>
	private bool _isError;

	private bool _isDebug;

	private bool _isInfo;

	private bool _isWarning;

	private int _storeDays;

	private bool _allowAutoScrolling;

	private bool _logKeys;

	public string GridControlStore
	{
		get
		{
			return _gridControlStore;
		}
		set
		{
			_gridControlStore = value;
		}
	}

	public int MaximumCount
	{
		get
		{
			return _maximumCount;
		}
		set
		{
			_maximumCount = value;
		}
	}

	public bool IsError
	{
		get
		{
			return _isError;
		}
		set
		{
			_isError = value;
		}
	}

	public bool IsDebug
	{
		get
		{
			return _isDebug;
		}
		set
		{
			_isDebug = value;
		}
	}

	public bool IsInfo
	{
		get
		{
			return _isInfo;
		}
		set
		{
			_isInfo = value;
		}
	}

	public bool IsWarning
	{
		get
		{
			return _isWarning;
		}
		set
		{
			_isWarning = value;
		}
	}

	public int StoreDays
	{
		get
		{
			return _storeDays;
		}
		set
		{
			_storeDays = value;
		}
	}

	public bool AllowAutoScrolling
	{
		get
		{
			return _allowAutoScrolling;
		}
		set
		{
			_allowAutoScrolling = value;
		}
	}

	public bool LogKeys
	{
		get
		{
			return _logKeys;
		}
		set
		{
			_logKeys = value;
		}
	}
}
