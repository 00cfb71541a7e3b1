/*
 * Holds application-wide options stored under the "Platform" key: sign-in details, server choice,
 * theme, chart and depth defaults, database backup policy, and flags recording which one-time
 * dialogs have already been shown. It extends the docking settings base, so these values travel
 * with whatever that base stores. The constructor sets numeric and rendering defaults; every other
 * field keeps its initializer or type default. All setters store values as given, without
 * validation.
 */
using System;
using System.Collections.Generic;
using System.Security;
using BRARIVIA.Core.DataProvider.Requests;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Platform.Providers;

namespace BRARIVIA.Platform.Settings.Common;

public class PlatformSettings : DockingViewModelSettingsBase
{
	public const string Key = "Platform";

	/// <summary>
	/// Bounds in days for database backups, visible across the assembly; the DatabaseBackupPeriod
	/// setter here does not check against them, and its one-day default equals the minimum.
	/// </summary>
	internal const int MinDatabaseBackupDays = 1;

	internal const int MaxDatabaseBackupDays = 21;

	/// <summary>
	/// The only flag that starts true; every other bool in this class starts false.
	/// </summary>
	private bool _remember = true;

	private string _login;

	/// <summary>
	/// The property returns and stores the same SecureString reference, so a caller disposing it
	/// affects this settings object.
	/// </summary>
	private SecureString _password;

	private string _selectedServer;

	private bool _loadLastWorkspace;

	private string _applicationThemeName;

	private bool _isWin8Notification;

	private bool _skipImportOldWorkspace;

	private int _valueAreaPercent;

	private int _depthLevelsCount;

	private RenderingSettings _rendering;

	private ContinuousProfileSources _continuousProfileSource;

	private TimeSpan _databaseBackupPeriod;

	private int _maxDatabaseStoreBackups;

	private bool _allowAlpha;

	private int _maxCandlesPerChart;

	private bool _shownSetupWorkspaceDialog;

	private bool _shownRateDialogOnExit;

	/// <summary>
	/// Nullable so that "no date recorded" can be kept apart from any real date.
	/// </summary>
	private DateTime? _shownPricingWindowDate;

	private bool _alreadySavedWorkspace;

	/// <summary>
	/// Starts as an empty set so callers can add event names at once; assigning through the setter
	/// can replace it, including with null.
	/// </summary>
	private HashSet<string> _orderEvents = new HashSet<string>();

	private ScreenshotTargets _screenshotTarget;

	public bool Remember
	{
		get
		{
			return _remember;
		}
		set
		{
			_remember = value;
		}
	}

	public string Login
	{
		get
		{
			return _login;
		}
		set
		{
			_login = value;
		}
	}

	public SecureString Password
	{
		get
		{
			return _password;
		}
		set
		{
			_password = value;
		}
	}

	public string SelectedServer
	{
		get
		{
			return _selectedServer;
		}
		set
		{
			_selectedServer = value;
		}
	}

	public bool LoadLastWorkspace
	{
		get
		{
			return _loadLastWorkspace;
		}
		set
		{
			_loadLastWorkspace = value;
		}
	}

	public string ApplicationThemeName
	{
		get
		{
			return _applicationThemeName;
		}
		set
		{
			_applicationThemeName = value;
		}
	}

	public bool IsWin8Notification
	{
		get
		{
			return _isWin8Notification;
		}
		set
		{
			_isWin8Notification = value;
		}
	}

	public bool SkipImportOldWorkspace
	{
		get
		{
			return _skipImportOldWorkspace;
		}
		set
		{
			_skipImportOldWorkspace = value;
		}
	}

	public int ValueAreaPercent
	{
		get
		{
			return _valueAreaPercent;
		}
		set
		{
			_valueAreaPercent = value;
		}
	}

	public int DepthLevelsCount
	{
		get
		{
			return _depthLevelsCount;
		}
		set
		{
			_depthLevelsCount = value;
		}
	}

	public RenderingSettings Rendering
	{
		get
		{
			return _rendering;
		}
		set
		{
			_rendering = value;
		}
	}

	public ContinuousProfileSources ContinuousProfileSource
	{
		get
		{
			return _continuousProfileSource;
		}
		set
		{
			_continuousProfileSource = value;
		}
	}

	public TimeSpan DatabaseBackupPeriod
	{
		get
		{
			return _databaseBackupPeriod;
		}
		set
		{
			_databaseBackupPeriod = value;
		}
	}

	public int MaxDatabaseStoreBackups
	{
		get
		{
			return _maxDatabaseStoreBackups;
		}
		set
		{
			_maxDatabaseStoreBackups = value;
		}
	}

	public bool AllowAlpha
	{
		get
		{
			return _allowAlpha;
		}
		set
		{
			_allowAlpha = value;
		}
	}

	public int MaxCandlesPerChart
	{
		get
		{
			return _maxCandlesPerChart;
		}
		set
		{
			_maxCandlesPerChart = value;
		}
	}

	public bool ShownSetupWorkspaceDialog
	{
		get
		{
			return _shownSetupWorkspaceDialog;
		}
		set
		{
			_shownSetupWorkspaceDialog = value;
		}
	}

	public bool ShownRateDialogOnExit
	{
		get
		{
			return _shownRateDialogOnExit;
		}
		set
		{
			_shownRateDialogOnExit = value;
		}
	}

	public DateTime? ShownPricingWindowDate
	{
		get
		{
			return _shownPricingWindowDate;
		}
		set
		{
			_shownPricingWindowDate = value;
		}
	}

	public bool AlreadySavedWorkspace
	{
		get
		{
			return _alreadySavedWorkspace;
		}
		set
		{
			_alreadySavedWorkspace = value;
		}
	}

	public HashSet<string> OrderEvents
	{
		get
		{
			return _orderEvents;
		}
		set
		{
			_orderEvents = value;
		}
	}

	public ScreenshotTargets ScreenshotTarget
	{
		get
		{
			return _screenshotTarget;
		}
		set
		{
			_screenshotTarget = value;
		}
	}

	public PlatformSettings()
	{
		// With these defaults, a new instance reports a 70 value area, 40 depth levels, daily
		// backups keeping up to 10, and at most 100000 candles per chart.
		ValueAreaPercent = 70;
		DepthLevelsCount = 40;
		DatabaseBackupPeriod = TimeSpan.FromDays(1.0);
		MaxDatabaseStoreBackups = 10;
		MaxCandlesPerChart = 100000;
		// Each PlatformSettings gets its own RenderingSettings, so changing one instance's
		// rendering options does not touch another's.
		Rendering = new RenderingSettings();
		ContinuousProfileSource = ContinuousProfileSources.ContinuousContract;
	}
}
