/*
 * Holds a set of data registries keyed by interface type and keeps the local database folder
 * backed up, restored and dumped on failure. The constructor starts a background thread that runs
 * a WPF dispatcher and registers ten registries, and each of them must also be an ISettingsPage.
 * Reset must succeed before GetRegistry, Start, InitializeAsync, LoadAsync, Stop2, Refresh or
 * SaveAsync can be used, because it sets m_state to 1 and creates both timers on the worker
 * dispatcher. Pages that registries submit through RegisterEntity wait in m_pendingEntities. The
 * emergency timer and the general backup timer then drain that set, and the general timer copies
 * the database into the backups folder. The m_state, m_runningState and m_isDisposed flags are
 * ints so they can be switched with Interlocked.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

using OBVENO.DataFeedsCore;
using OBVENO.DataFeedsCore.Database;

using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Platform.Providers.Interfaces;
using BRARIVIA.Platform.Settings.Common;

using Utils.Common;
using Utils.Common.Logging;

/// <summary>
/// The constructor copies this GUID into LoggerId through GetType().GUID, so it also identifies
/// this logger source.
/// </summary>
[Guid("32A4544F-D019-40C1-BECE-16065EB39427")]
internal sealed class DatabaseBackupManager : BaseLoggerSource, IDataStorage, IEntityFactory, IDisposable, IEntityResolver
{
	private readonly PathProvider m_pathProvider;
	private readonly IFileStore m_fileStore;
	private readonly PlatformSettings m_databaseSettings;
	/// <summary>
	/// A background thread, so it does not keep the process alive. Its dispatcher loop runs until
	/// Dispose calls InvokeShutdown.
	/// </summary>
	private readonly Thread m_workerThread;
	/// <summary>
	/// Completed by the worker thread with its own dispatcher. This is how that dispatcher is
	/// handed back to other threads.
	/// </summary>
	private readonly TaskCompletionSource<Dispatcher> m_initialization;
	/// <summary>
	/// The first access to Value waits on m_initialization, so every caller gets the worker
	/// thread's dispatcher.
	/// </summary>
	private readonly Lazy<Dispatcher> m_workerDispatcher;
	/// <summary>
	/// Runs every 500 ms while pending entities remain, and stops itself once the pending set is
	/// empty.
	/// </summary>
	private DispatcherTimer m_emergencyBackupTimer;
	private DispatcherTimer m_generalBackupTimer;
	/// <summary>
	/// Stays 0 until Reset has reset every page, then becomes 1. Most public operations require it
	/// to be at least 1.
	/// </summary>
	private int m_state;
	private IDatabaseManager m_databaseManager;
	private int m_isDisposed;
	/// <summary>
	/// Set to 1 by Reset and SaveAsync, and to 0 by Refresh. While it is 0, RestartEmergency leaves
	/// the emergency timer alone.
	/// </summary>
	private int m_runningState;
	/// <summary>
	/// Keyed by the interface type passed to AddRegistry, not by the runtime class of the registry.
	/// </summary>
	private readonly ConcurrentDictionary<Type, IDataFeedBase> m_registries = new ConcurrentDictionary<Type, IDataFeedBase>();
	/// <summary>
	/// Holds the same registries as ISettingsPage, keyed 0, 1, 2 and so on in the order they were
	/// added.
	/// </summary>
	private readonly SortedList<int, ISettingsPage> m_orderedRegistries = new SortedList<int, ISettingsPage>();
	/// <summary>
	/// Holds at most one page per entity type. A later RegisterEntity for the same type replaces
	/// the earlier page.
	/// </summary>
	private readonly ConcurrentDictionary<Type, ISettingsPage> m_pendingEntities = new ConcurrentDictionary<Type, ISettingsPage>();

	/// <summary>
	/// Each constructor argument is checked for null before any state is set. Registering the same
	/// interface twice throws TargetTypeException, which ends construction.
	/// </summary>
	public DatabaseBackupManager(PathProvider pathProvider, IFileStore fileStore, PlatformSettings databaseSettings)
	{
		if (pathProvider == null)
		{
			throw new ArgumentNullException(nameof (pathProvider));
		}
		if (fileStore == null)
		{
			throw new ArgumentNullException(nameof (fileStore));
		}
		if (databaseSettings is null)
		{
			throw new ArgumentNullException(nameof (databaseSettings));
		}
		this.m_pathProvider = pathProvider;
		this.m_fileStore = fileStore;
		this.m_databaseSettings = databaseSettings;
		base.LoggerId = GetType().GUID;
		base.LoggerName = "PlatformEntityStorage";
		this.m_initialization = new TaskCompletionSource<Dispatcher>();
		this.m_workerThread = new Thread(new ThreadStart(this.RunDbDispatcherThread))
		{
			IsBackground = true,
			Name = "PlatformDatabaseDispatcher"
		};
		// The thread is started before the lazy dispatcher is created, so the first read of
		// m_workerDispatcher has a thread to wait on.
		this.m_workerThread.Start();
		this.m_workerDispatcher = new Lazy<Dispatcher>(new Func<Dispatcher>(this.GetDefaultDispatcher));
		this.AddRegistry<IItemMarker>(new WorkingTimeSource(this));
		this.AddRegistry<IPortfolioGroupPanel>(new PortfolioGroupPanel(this));
		this.AddRegistry<IExchangeCatalog>(new ExchangeWorkingTimesCollection(this, this));
		this.AddRegistry<ISecurityRepository>(new SecurityTypeConverter(this, this));
		this.AddRegistry<IPortfolioRepository>(new PortfolioStore(this, this));
		this.AddRegistry<ILookupMarker>(new InstrumentExchangeMap(this));
		this.AddRegistry<IOrderRepository>(new OrderRepository(this));
		this.AddRegistry<ITradeStore>(new TradeStore(this));
		this.AddRegistry<IHistoryTradeProvider>(new HistoryMyTradeProvider(this));
		this.AddRegistry<IPositionCollection>(new PositionRepository(this));
	}

	/// <summary>
	/// The emergency timer interval. Pending entities are retried at this rate until none remain.
	/// </summary>
	private static readonly TimeSpan m_cWorkerDispatcherTimeToSpin = TimeSpan.FromMilliseconds(500.0);

	private IAppDataPathProvider<PlatformPaths> Paths
	{
		get
		{
			return this.m_pathProvider;
		}
	}

	/// <summary>
	/// Clamps the backup period to between 1 and 21 days and writes it back into the settings
	/// object. For example, 12 hours becomes 1 day and 30 days becomes 21 days.
	/// </summary>
	private void NormalizeGeneralDbBackupSettings(PlatformSettings settings)
	{
		TimeSpan periodMin = TimeSpan.FromDays(1.0);
		TimeSpan periodMax = TimeSpan.FromDays(21.0);
		if (settings.DatabaseBackupPeriod < periodMin)
		{
			LoggerHelper.LogWarn(this, EmbeddedStringLoader.Lookup(1805345449), new object[] { this.m_databaseSettings.DatabaseBackupPeriod });
			settings.DatabaseBackupPeriod = periodMin;
		}
		if (settings.DatabaseBackupPeriod > periodMax)
		{
			LoggerHelper.LogWarn(this, EmbeddedStringLoader.Lookup(1805345449), new object[] { this.m_databaseSettings.DatabaseBackupPeriod });
			settings.DatabaseBackupPeriod = periodMax;
		}
	}

	private void InitializeBackup()
	{
		// Reading Value here can block until the worker thread has published its dispatcher.
		Dispatcher dispatcher = this.m_workerDispatcher.Value;
		// Both timers are bound to the worker dispatcher and created disabled, so their handlers
		// only run on the worker thread, and only once started.
		this.m_emergencyBackupTimer = new DispatcherTimer(DatabaseBackupManager.m_cWorkerDispatcherTimeToSpin, DispatcherPriority.Normal, new EventHandler(this.OnEmergencyBackupHandler), dispatcher)
		{
			IsEnabled = false
		};
		// The period is normalized before it is read, so the general timer starts with an interval
		// between 1 and 21 days.
		this.NormalizeGeneralDbBackupSettings(this.m_databaseSettings);
		this.m_generalBackupTimer = new DispatcherTimer(this.m_databaseSettings.DatabaseBackupPeriod, DispatcherPriority.Background, new EventHandler(this.OnGeneralBackupHandler), dispatcher)
		{
			IsEnabled = false
		};
	}

	private void RunDbDispatcherThread()
	{
		// Dispatcher.CurrentDispatcher creates the dispatcher for this new thread. It is published
		// before the loop starts, because Run blocks until shutdown.
		Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
		this.m_initialization.TrySetResult(dispatcher);
		Dispatcher.Run();
	}

	/// <summary>
	/// Called from RegisterEntity and SaveAsync. It does nothing while m_runningState is 0, which
	/// is also the case before Reset has set it.
	/// </summary>
	private void RestartEmergency()
	{
		if (this.m_runningState == 0)
		{
			return;
		}
		this.m_emergencyBackupTimer.Restart(null);
	}

	/// <summary>
	/// Lookup needs the exact registered interface type. Any other type, including a concrete
	/// registry class, throws TypeLookupException.
	/// </summary>
	private IDataFeedBase GetRegistryCore(Type type)
	{
		IDataFeedBase registry;
		if (!this.m_registries.TryGetValue(type, out registry))
		{
			throw new TypeLookupException(type);
		}
		return registry;
	}

	/// <summary>
	/// The key is typeof(TRegistry), so callers must later look up the interface (for example
	/// ITradeStore), not the class that implements it.
	/// </summary>
	private void AddRegistry<TRegistry>(TRegistry registry) where TRegistry : IDataFeedBase
	{
		Type type = typeof(TRegistry);
		if (!this.m_registries.TryAdd(type, registry))
		{
			throw new TargetTypeException(type);
		}
		// Registry log entries are parented to this logger source.
		registry.SetParentLoggerSource(this);
		// The key is the current count, so pages keep registration order. Reset and Save
		// visit them in the order the constructor adds them. Registering the same interface twice
		// throws before anything is added here.
		this.m_orderedRegistries.Add(this.m_orderedRegistries.Count, (ISettingsPage)registry);
	}

	/// <summary>
	/// Starts the general timer with the time left until the next backup is due. For example, with
	/// a 1-day period and a last backup 6 hours old, the interval is 18 hours. The handler resets
	/// it to the full period after it runs.
	/// </summary>
	private async Task StartBackupTimerAsync()
	{
		TimeSpan interval = this.GetBackupIntervalWithAccountElapsed();
		// Zero means a backup is already due. The handler is queued on the timer's dispatcher
		// thread rather than started with a zero interval, and the timer is then started with
		// the full period the handler has set.
		if (interval == TimeSpan.Zero)
		{
			await this.m_generalBackupTimer.Dispatcher.BeginInvoke(new Action<object, EventArgs>(this.OnGeneralBackupHandler), DispatcherPriority.Background, new object[] { this.m_generalBackupTimer, EventArgs.Empty });
			this.m_generalBackupTimer.Start();
			return;
		}
		this.m_generalBackupTimer.Interval = interval;
		this.m_generalBackupTimer.Start();
	}

	/// <summary>
	/// Copies every file of the backup into the database folder under the same file name, replacing
	/// existing files because FileMode.Create is used. An entry whose target name is an existing
	/// directory is skipped.
	/// </summary>
	private void RestoreBackup(string backupPath)
	{
		IEnumerable<string> entries = this.m_fileStore.GetFiles(backupPath);
		string databasePath = this.Paths.GetPath(PlatformPaths.LocalDatabase, true);
		foreach (string entry in entries)
		{
			using (Stream stream = this.m_fileStore.OpenFile(backupPath, entry))
			{
				string targetPath = Path.GetFileName(entry);
				targetPath = Path.Combine(databasePath, targetPath);
				if (Directory.Exists(targetPath))
				{
					continue;
				}
				using (FileStream fileStream = new FileStream(targetPath, FileMode.Create, FileAccess.Write))
				{
					stream.CopyTo(fileStream);
				}
			}
		}
	}

	/// <summary>
	/// Removes every pending key at once, then adds back only the pages whose HasUnsavedChanges
	/// returns false. The result is true when nothing remains pending afterwards. Any exception is
	/// logged and returns false, so the callers keep retrying.
	/// </summary>
	private bool TryProcessPendingEntities()
	{
		try
		{
			// ToArray forces every removal to happen before the loop. The Where drops keys that
			// another thread removed first, because TakePendingEntity returns them with a null
			// page.
			KeyValueEntry<Type, ISettingsPage>[] entries = this.m_pendingEntities.Keys
				.Select(this.TakePendingEntity)
				.Where((KeyValueEntry<Type, ISettingsPage> entry) => entry.Value != null)
				.ToArray();
			for (int i = 0; i < entries.Length; i++)
			{
				KeyValueEntry<Type, ISettingsPage> entry = entries[i];
				if (!entry.Value.HasUnsavedChanges())
				{
					this.m_pendingEntities.TryAdd(entry.Key, entry.Value);
				}
			}
			return this.m_pendingEntities.IsEmpty;
		}
		catch (Exception exception)
		{
			LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805345423), exception, true);
			return false;
		}
	}

	/// <summary>
	/// The timer is stopped first so the handler cannot fire again while it works. It restarts only
	/// when entries remain, which retries them every 500 ms.
	/// </summary>
	private void OnEmergencyBackupHandler(object sender, EventArgs e)
	{
		this.m_emergencyBackupTimer.Stop();
		if (this.TryProcessPendingEntities())
		{
			return;
		}
		this.m_emergencyBackupTimer.Start();
	}

	/// <summary>
	/// The disposed check comes first, so a disposed instance reports ObjectDisposedException even
	/// if it was started.
	/// </summary>
	private void ThrowIfNotReadyYet()
	{
		if (this.m_isDisposed > 0)
		{
			throw new ObjectDisposedException("PlatformEntityStorage");
		}
		if (this.m_state < 1)
		{
			throw new NotStartedException(EmbeddedStringLoader.Lookup(1805345663));
		}
	}

	/// <summary>
	/// Sorts the matching files newest first by creation time, keeps the first keepCount and
	/// deletes the rest. For example, with 12 files and keepCount 10, the two oldest are deleted.
	/// </summary>
	private void DeleteBackups(string directory, int keepCount, string searchPattern)
	{
		IOrderedEnumerable<string> orderedEnumerable = Directory.EnumerateFiles(directory, searchPattern, SearchOption.TopDirectoryOnly).OrderByDescending((string s) => File.GetCreationTime(s));
		foreach (string text in orderedEnumerable.Skip(keepCount))
		{
			LoggerHelper.LogInfo(this, "Deletion of old backup file: {0}", new object[] { text });
			File.Delete(text);
		}
	}

	/// <summary>
	/// Builds a dump folder named with the current time and copies the database files into it. It
	/// then writes the exception text as exception.txt and adds the two newest log files. On any
	/// failure it logs the error, sets dumpPath to null and returns false, so Reset can still throw
	/// its own exception.
	/// </summary>
	private bool CreateErrorDump(Exception exception, out string dumpPath)
	{
		try
		{
			string dumpName = EmbeddedStringLoader.Lookup(1805345546)
				+ DateTime.Now.ToString(EmbeddedStringLoader.Lookup(1805345567))
				+ EmbeddedStringLoader.Lookup(1805331924)
				+ EmbeddedStringLoader.Lookup(1805345778);
			string path = this.Paths.GetPath(PlatformPaths.LocalDatabaseErrors, dumpName, true);
			// GetDirectoryName returns null for a root path, in which case the errors folder path
			// is requested directly.
			string errorsDirectory = Path.GetDirectoryName(path);
			if (errorsDirectory == null)
			{
				errorsDirectory = this.Paths.GetPath(PlatformPaths.LocalDatabaseErrors, true);
			}
			string databasePath = this.Paths.GetPath(PlatformPaths.LocalDatabase, true);
			if (!Directory.Exists(errorsDirectory))
			{
				Directory.CreateDirectory(errorsDirectory);
			}
			this.m_fileStore.CopyFile(databasePath, path, EmbeddedStringLoader.Lookup(1805345784), false);
			using (MemoryStream memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(exception.ToString())))
			{
				this.m_fileStore.WriteFile(path, memoryStream, "exception.txt");
			}
			this.InsertLogsDump(path);
			dumpPath = path;
			return true;
		}
		catch (Exception ex)
		{
			LoggerHelper.LogError(this, "Error while trying to create an emergency dump of the database.", ex, true);
			dumpPath = null;
			return false;
		}
	}

	private void InsertLogsDump(string dumpPath)
	{
		// Only logs matching *-utils.log are included: the two newest by creation time, or fewer
		// if fewer exist.
		IOrderedEnumerable<string> orderedEnumerable = Directory.EnumerateFiles(this.Paths.GetPath(PlatformPaths.Logs, true), "*-utils.log").OrderByDescending((string s) => File.GetCreationTime(s));
		foreach (string text in orderedEnumerable.Take(2))
		{
			this.WriteLogFile(dumpPath, text);
		}
	}

	private void WriteLogFile(string dumpPath, string logFilePath)
	{
		// FileShare.ReadWrite lets the log be read while the logger still has it open for writing.
		using (FileStream fileStream = new FileStream(logFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
		{
			string text = Path.GetFileName(logFilePath);
			this.m_fileStore.WriteFile(dumpPath, fileStream, text);
		}
	}

	/// <summary>
	/// CreateDirectory does nothing when the folder already exists, so this is safe to call on
	/// every backup.
	/// </summary>
	private string CreateBackupDirectoryIfNotExist()
	{
		string path = this.Paths.GetPath(PlatformPaths.LocalDatabaseBackups, true);
		Directory.CreateDirectory(path);
		return path;
	}

	/// <summary>
	/// Picks the newest matching file by creation time. If there is no file, or the folder cannot
	/// be read, it returns false and sets the path to null.
	/// </summary>
	private bool TryFindLatestBackupFileName(out string backupFilePath)
	{
		try
		{
			string databaseBackupsPathForSearch = this.CreateBackupDirectoryIfNotExist();
			IOrderedEnumerable<string> orderedEnumerable = Directory.EnumerateFiles(databaseBackupsPathForSearch, EmbeddedStringLoader.Lookup(1805345685)).OrderByDescending((string s) => File.GetCreationTime(s));
			backupFilePath = orderedEnumerable.FirstOrDefault<string>();
			return !StringExtensions.IsNullOrWhiteSpace(backupFilePath) && File.Exists(backupFilePath);
		}
		catch (Exception innException)
		{
			LoggerHelper.LogError(this, "Couldn't read files from db backup folder.", innException, true);
		}
		backupFilePath = null;
		return false;
	}

	/// <summary>
	/// Deletes the matching files in the database folder. A missing folder returns at once, and I/O
	/// errors are logged instead of thrown.
	/// </summary>
	private void DeleteLogs()
	{
		try
		{
			string databasePath = this.Paths.GetPath(PlatformPaths.LocalDatabase, true);
			if (!Directory.Exists(databasePath))
			{
				return;
			}
			string[] files = Directory.GetFiles(databasePath, EmbeddedStringLoader.Lookup(1805343812));
			for (int i = 0; i < files.Length; i++)
			{
				File.Delete(files[i]);
			}
		}
		catch (Exception innException)
		{
			LoggerHelper.LogError(this, "Couldn't delete log files from db folder.", innException, true);
		}
	}

	/// <summary>
	/// Runs on the worker thread, either from the timer or queued by StartBackupTimerAsync. It
	/// skips the copy while pending entities remain. Old backups are pruned to 10 before the new
	/// copy is written.
	/// </summary>
	private void OnGeneralBackupHandler(object sender, EventArgs e)
	{
		try
		{
			if (!this.TryProcessPendingEntities())
			{
				return;
			}
			string backupDirPath = this.CreateBackupDirectoryIfNotExist();
			string backupFileName = EmbeddedStringLoader.Lookup(1805343803)
				+ EmbeddedStringLoader.Lookup(1805343756)
				+ DateTime.Now.ToString(EmbeddedStringLoader.Lookup(1805345567))
				+ EmbeddedStringLoader.Lookup(1805331924)
				+ EmbeddedStringLoader.Lookup(1805345778);
			string backupFilePath = Path.Combine(backupDirPath, backupFileName);
			string backupsDirectory = this.CreateBackupDirectoryIfNotExist();
			this.DeleteBackups(backupsDirectory, 10, EmbeddedStringLoader.Lookup(1805345685));
			string sourcePath = this.Paths.GetPath(PlatformPaths.LocalDatabase, true);
			this.m_fileStore.CopyFile(sourcePath, backupFilePath, EmbeddedStringLoader.Lookup(1805343812), false);
		}
		catch (Exception exception)
		{
			LoggerHelper.LogError(this, "Couldn't perform backup.", exception, true);
		}
		finally
		{
			// This runs on every path, including a skip or an error. After a shortened first
			// interval, the timer goes back to the full period.
			this.m_generalBackupTimer.Interval = this.m_databaseSettings.DatabaseBackupPeriod;
		}
	}

	/// <summary>
	/// Returns zero when no earlier backup is found, so a backup starts right away. Otherwise it
	/// returns the period minus the age of the newest backup, floored at zero. For example, a 1-day
	/// period with a 30-hour-old backup gives zero. A creation time in the future counts as an age
	/// of zero, which gives the full period.
	/// </summary>
	private TimeSpan GetBackupIntervalWithAccountElapsed()
	{
		if (!this.IsLoaded() || !File.Exists(this.GetLastBackupPath()))
		{
			return TimeSpan.FromMilliseconds(0.0);
		}
		DateTime creationTime = File.GetCreationTime(this.GetLastBackupPath());
		long elapsed = Math.Max((long)(DateTime.Now - creationTime).TotalMilliseconds, 0L);
		return TimeSpan.FromMilliseconds((double)Math.Max(0L, (long)this.m_databaseSettings.DatabaseBackupPeriod.TotalMilliseconds - elapsed));
	}

	/// <summary>
	/// Lists only the top level of the backups folder, which is created first when missing.
	/// </summary>
	private IReadOnlyList<string> GetAvaliableBackups()
	{
		string path = this.CreateBackupDirectoryIfNotExist();
		if (!Directory.Exists(path))
		{
			return Array.Empty<string>();
		}
		return Directory.EnumerateFiles(path, EmbeddedStringLoader.Lookup(1805343992), SearchOption.TopDirectoryOnly).ToArray();
	}

	/// <summary>
	/// Builds the database-folder path for this name with one extension. GetAlternateFilePath below
	/// builds the same name with another extension, and PromoteAlternateFile moves one onto the
	/// other.
	/// </summary>
	private string GetPrimaryFilePath(string name)
	{
		string text = Path.ChangeExtension(name, EmbeddedStringLoader.Lookup(1805343959));
		return this.Paths.GetPath(PlatformPaths.LocalDatabase, text, true);
	}

	private string GetAlternateFilePath(string name)
	{
		string text = Path.ChangeExtension(name, EmbeddedStringLoader.Lookup(1805343965));
		return this.Paths.GetPath(PlatformPaths.LocalDatabase, text, true);
	}

	/// <summary>
	/// Replaces the primary file with the alternate one by deleting the primary and then moving the
	/// alternate. If there is no alternate file, nothing changes. Errors are logged per name, so
	/// PromoteAlternateFiles goes on with the remaining names.
	/// </summary>
	private void PromoteAlternateFile(string name)
	{
		try
		{
			string sourcePath = this.GetAlternateFilePath(name);
			if (!File.Exists(sourcePath))
			{
				return;
			}
			string targetPath = this.GetPrimaryFilePath(name);
			if (File.Exists(targetPath))
			{
				File.Delete(targetPath);
			}
			File.Move(sourcePath, targetPath);
		}
		catch (Exception innException)
		{
			LoggerHelper.LogError(this, "Failed to archive local portfolio transaction file \"" + name + "\".", innException, true);
		}
	}

	string IEntityResolver.ResolveKey(string name)
	{
		return this.GetPrimaryFilePath(name);
	}

	string IEntityResolver.ResolveAlias(string name)
	{
		return this.GetAlternateFilePath(name);
	}

	/// <summary>
	/// Queues the page as pending for its entity type. Restarting the emergency timer first means
	/// the page is processed about 500 ms later if the manager is running.
	/// </summary>
	void IEntityResolver.RegisterEntity<TEntity>(ISettingsPage page)
	{
		this.RestartEmergency();
		this.m_pendingEntities[typeof(TEntity)] = page;
	}

	IDataFeedBase IEntityResolver.GetDataFeed(Type type)
	{
		return this.GetRegistryCore(type);
	}

	/// <summary>
	/// Returns a snapshot array, so later registration changes do not affect what the caller holds.
	/// </summary>
	IReadOnlyList<IDataFeedBase> IDataStorage.GetRegistries()
	{
		return this.m_registries.Values.ToArray<IDataFeedBase>();
	}

	public IReadOnlyList<string> Backups
	{
		get
		{
			return this.GetAvaliableBackups();
		}
	}

	/// <summary>
	/// CanStart and IsInitialized below both only report whether Reset has completed its page
	/// resets.
	/// </summary>
	bool IDataStorage.CanStart()
	{
		return this.m_state > 0;
	}

	bool IDataStorage.IsInitialized()
	{
		return this.m_state > 0;
	}

	string IDataStorage.GetDatabasePath()
	{
		return this.Paths.GetPath(PlatformPaths.LocalDatabase, true);
	}

	/// <summary>
	/// The settings database a migration opened; kept for the time the migration runs.
	/// </summary>
	void IDataStorage.SetDatabaseManager(IDatabaseManager databaseManager)
	{
		this.m_databaseManager = databaseManager;
	}

	bool IDataStorage.IsRunning()
	{
		return this.m_runningState > 0;
	}

	/// <summary>
	/// Migration is required whenever the root settings file still exists.
	/// </summary>
	public bool IsMigrationRequired()
	{
		return File.Exists(DatabaseMigrationExtensions.GetRootSettingsPath(this.m_pathProvider));
	}

	/// <summary>
	/// The constructor always adds ten registries, so this never gets the vacuous true of All on an
	/// empty set.
	/// </summary>
	public bool IsReady()
	{
		return this.m_registries.Values.All((IDataFeedBase registry) => registry.IsConnected());
	}

	/// <summary>
	/// Searches the backups folder on each call, so the result follows files added or deleted on
	/// disk.
	/// </summary>
	public bool IsLoaded()
	{
		return !StringExtensions.IsNullOrWhiteSpace(this.GetLastBackupPath());
	}

	public string GetLastBackupPath()
	{
		string backupFilePath;
		if (!this.TryFindLatestBackupFileName(out backupFilePath))
		{
			return null;
		}
		return backupFilePath;
	}

	/// <summary>
	/// Runs once: after m_state becomes 1, later calls return at once. Pages are reset in
	/// registration order. If a page throws, m_state stays 0, all pages are unloaded and the
	/// pending set is cleared. The exception is then wrapped with the dump outcome and path.
	/// </summary>
	void IDataStorage.Reset()
	{
		if (this.m_isDisposed > 0)
		{
			throw new ObjectDisposedException("PlatformEntityStorage");
		}
		if (this.m_state > 0)
		{
			return;
		}
		try
		{
			string path = this.Paths.GetPath(PlatformPaths.LocalDatabase, true);
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
			foreach (ISettingsPage page in this.m_orderedRegistries.Values)
			{
				page.Reset();
			}
			// CompareExchange only switches from 0 to 1, so the flag is never moved backwards
			// here.
			Interlocked.CompareExchange(ref this.m_state, 1, 0);
			Interlocked.CompareExchange(ref this.m_runningState, 1, 0);
			this.InitializeBackup();
		}
		catch (Exception exception)
		{
			string dumpPath;
			bool emergencyDumpCreated = this.CreateErrorDump(exception, out dumpPath);
			foreach (ISettingsPage page in this.m_orderedRegistries.Values)
			{
				page.Unload();
			}
			this.m_pendingEntities.Clear();
			ConfigurationException error = new ConfigurationException("Error initializing repository.", emergencyDumpCreated, dumpPath, exception);
			error.SetSecondaryFlag(true);
			throw error;
		}
	}

	/// <summary>
	/// AddRegistry stored a TRegistry under typeof(TRegistry), so the as cast matches the value
	/// that was stored.
	/// </summary>
	public TRegistry GetRegistry<TRegistry>() where TRegistry : class, IDataFeedBase
	{
		this.ThrowIfNotReadyYet();
		return this.GetRegistryCore(typeof(TRegistry)) as TRegistry;
	}

	/// <summary>
	/// Returns at once when nothing is pending. Otherwise it queues the processing on the worker
	/// thread, and the returned task completes when that work has run.
	/// </summary>
	Task IDataStorage.InitializeAsync()
	{
		this.ThrowIfNotReadyYet();
		if (this.m_pendingEntities.IsEmpty)
		{
			return Task.CompletedTask;
		}
		LoggerHelper.LogInfo(this, "Start loading repositories... Total of current loadable repositories [{0}].", new object[] { this.m_pendingEntities.Count });
		Task task = this.m_workerDispatcher.Value.BeginInvoke(new Action(this.LoadPendingEntities), Array.Empty<object>()).Task;
		if (task == null)
		{
			task = Task.CompletedTask;
		}
		return task;
	}

	/// <summary>
	/// Unlike InitializeAsync, Invoke blocks the caller until the worker thread has processed the
	/// pending entities. The boolean result is discarded.
	/// </summary>
	void IDataStorage.Start()
	{
		this.ThrowIfNotReadyYet();
		if (this.m_pendingEntities.IsEmpty)
		{
			return;
		}
		LoggerHelper.LogInfo(this, "Start loading repositories... Total of current loadable repositories [{0}].", new object[] { this.m_pendingEntities.Count });
		this.m_workerDispatcher.Value.Invoke<bool>(new Func<bool>(this.TryProcessPendingEntities));
		LoggerHelper.LogInfo(this, "Loading repositories has been completed.", Array.Empty<object>());
	}

	/// <summary>
	/// Disconnects every registry but leaves the timers and state flags unchanged.
	/// </summary>
	void IDataStorage.Stop2()
	{
		this.ThrowIfNotReadyYet();
		foreach (IDataFeedBase registry in this.m_registries.Values)
		{
			registry.Disconnect();
		}
	}

	/// <summary>
	/// Starts the general backup timer with the remaining time, as computed by
	/// GetBackupIntervalWithAccountElapsed.
	/// </summary>
	Task IDataStorage.LoadAsync()
	{
		this.ThrowIfNotReadyYet();
		return this.StartBackupTimerAsync();
	}

	/// <summary>
	/// The restore is queued on the worker thread at Background priority, behind higher-priority
	/// queued work.
	/// </summary>
	async Task IDataStorage.LoadBackupAsync(string backupPath)
	{
		if (backupPath == null)
		{
			throw new ArgumentNullException(nameof (backupPath));
		}
		await this.m_workerDispatcher.Value.BeginInvoke(new Action<string>(this.RestoreBackup), DispatcherPriority.Background, new object[] { backupPath });
	}

	/// <summary>
	/// Log files are deleted even before Reset has run. Pages are only unloaded once the manager
	/// has started.
	/// </summary>
	void IDataStorage.Save()
	{
		this.DeleteLogs();
		if (this.m_state < 1)
		{
			return;
		}
		foreach (ISettingsPage page in this.m_orderedRegistries.Values)
		{
			page.Unload();
		}
	}

	/// <summary>
	/// Recomputes the next backup interval from the newest backup on disk. Nothing changes when the
	/// manager was never started, is disposed, or has no timer.
	/// </summary>
	void IDataStorage.Shutdown()
	{
		if (this.m_state < 1 || this.m_isDisposed > 0 || this.m_generalBackupTimer == null)
		{
			return;
		}
		this.NormalizeGeneralDbBackupSettings(this.m_databaseSettings);
		TimeSpan backupIntervalWithAccountElapsed = this.GetBackupIntervalWithAccountElapsed();
		this.m_generalBackupTimer.Interval = backupIntervalWithAccountElapsed;
	}

	/// <summary>
	/// Moves m_runningState from 1 to 0 and stops both timers, so RestartEmergency will not start
	/// the emergency timer again until SaveAsync sets the state back to 1.
	/// </summary>
	void IDataStorage.Refresh()
	{
		this.ThrowIfNotReadyYet();
		LoggerHelper.LogInfo(this, "Resume requested.", Array.Empty<object>());
		Interlocked.CompareExchange(ref this.m_runningState, 0, 1);
		this.m_emergencyBackupTimer?.Stop();
		this.m_generalBackupTimer?.Stop();
	}

	/// <summary>
	/// Moves m_runningState from 0 to 1, restarts the emergency timer when entries are pending, and
	/// restarts the general timer with the remaining interval.
	/// </summary>
	Task IDataStorage.SaveAsync()
	{
		this.ThrowIfNotReadyYet();
		LoggerHelper.LogInfo(this, "Suspend requested.", Array.Empty<object>());
		Interlocked.CompareExchange(ref this.m_runningState, 1, 0);
		if (!this.m_pendingEntities.IsEmpty)
		{
			this.RestartEmergency();
		}
		return this.StartBackupTimerAsync();
	}

	/// <summary>
	/// Returns names without their extensions, read from the top level of the database folder.
	/// </summary>
	IReadOnlyList<string> IDataStorage.GetBackupNames()
	{
		string path = this.Paths.GetPath(PlatformPaths.LocalDatabase, true);
		if (!Directory.Exists(path))
		{
			return Array.Empty<string>();
		}
		return Directory.EnumerateFiles(path, EmbeddedStringLoader.Lookup(1805344255)).Select(new Func<string, string>(Path.GetFileNameWithoutExtension)).ToArray<string>();
	}

	/// <summary>
	/// Promotes each named alternate file on the worker thread. The logs before and after the await
	/// list the same names.
	/// </summary>
	async Task IDataStorage.RestoreAsync(IReadOnlyList<string> fileNames)
	{
		if (fileNames == null)
		{
			throw new ArgumentNullException(nameof (fileNames));
		}
		LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805345356), new object[] { string.Join(EmbeddedStringLoader.Lookup(1805331792), fileNames) });
		await this.m_workerDispatcher.Value.BeginInvoke(new Action<IReadOnlyList<string>>(this.PromoteAlternateFiles), DispatcherPriority.Normal, new object[] { fileNames });
		LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805345325), new object[] { string.Join(EmbeddedStringLoader.Lookup(1805331792), fileNames) });
	}

	Task IDataStorage.ClearAsync()
	{
		// Queued on the worker thread like the other file operations on the database folder.
		return this.m_workerDispatcher.Value.BeginInvoke(new Action(this.DeleteDatabaseFiles), DispatcherPriority.Normal).Task;
	}

	/// <summary>
	/// Only top-level files are deleted; subfolders and their contents remain.
	/// </summary>
	private void DeleteDatabaseFiles()
	{
		string path = this.Paths.GetPath(PlatformPaths.LocalDatabase, true);
		if (!Directory.Exists(path))
		{
			return;
		}
		foreach (string file in Directory.GetFiles(path))
		{
			File.Delete(file);
		}
	}

	Trade IEntityFactory.CreateTrade()
	{
		return new Trade();
	}

	MarketDepth IEntityFactory.CreateMarketDepth()
	{
		return new MarketDepth();
	}

	/// <summary>
	/// Only the first call does the work, because CompareExchange lets just one caller switch the
	/// flag from 0 to 1. Reading Value may wait for the worker thread's dispatcher before it is
	/// shut down.
	/// </summary>
	public void Dispose()
	{
		if (Interlocked.CompareExchange(ref this.m_isDisposed, 1, 0) > 0)
		{
			return;
		}
		this.m_emergencyBackupTimer?.Stop();
		this.m_generalBackupTimer?.Stop();
		this.m_workerDispatcher.Value.InvokeShutdown();
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// The factory of the lazy m_workerDispatcher, which takes the dispatcher from the completion
	/// source that RunDbDispatcherThread completes.
	/// </summary>
	private Dispatcher GetDefaultDispatcher()
	{
		return this.m_initialization.Task.GetResultSync<Dispatcher>();
	}

	/// <summary>
	/// A null page marks a key that another caller removed first. TryProcessPendingEntities filters
	/// these out.
	/// </summary>
	private KeyValueEntry<Type, ISettingsPage> TakePendingEntity(Type type)
	{
		ISettingsPage page;
		if (!this.m_pendingEntities.TryRemove(type, out page))
		{
			page = null;
		}
		return new KeyValueEntry<Type, ISettingsPage>(type, page);
	}

	/// <summary>
	/// The completion message is logged whether or not any entities remain pending.
	/// </summary>
	private void LoadPendingEntities()
	{
		this.TryProcessPendingEntities();
		LoggerHelper.LogInfo(this, "Loading repositories has been completed.", Array.Empty<object>());
	}

	/// <summary>
	/// Names are promoted one at a time, in list order, on the worker thread.
	/// </summary>
	private void PromoteAlternateFiles(IReadOnlyList<string> names)
	{
		foreach (string name in names)
		{
			this.PromoteAlternateFile(name);
		}
	}
}
